using UnityEngine;

/// <summary>
/// Graphics quality level, kept in storage and applied again at start.
/// </summary>
[Prefab]
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality> {

	public enum QualityLevel {
		Low,
		Medium,
		High
	}

	private const string STORAGE_KEY = "QualityLevel";

	private GameEngineQuality() : base() {
	}

	void Awake() {
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		// Only a stored level is applied; with none, the project's current quality level stays.
		if(plist.ContainsKey(STORAGE_KEY))
			QualitySettings.SetQualityLevel(plist.getInt(STORAGE_KEY, 0));
	}

	public QualityLevel GetQualityLevelEnum() {
		// An index above 2 casts to a value outside the named members.
		return (QualityLevel)QualitySettings.GetQualityLevel();
	}

	public void SetQualityLevel(int level) {
		QualitySettings.SetQualityLevel(level);
		// Stored and saved at once, so the choice survives a restart.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(STORAGE_KEY, level);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
