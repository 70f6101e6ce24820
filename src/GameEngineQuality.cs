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

	private const string storageKey = "QualityLevel";

	private GameEngineQuality() : base() {
	}

	void Awake() {
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		if(plist.ContainsKey(storageKey))
			QualitySettings.SetQualityLevel(plist.getInt(storageKey, 0));
	}

	public QualityLevel GetQualityLevelEnum() {
		return (QualityLevel)QualitySettings.GetQualityLevel();
	}

	public void SetQualityLevel(int level) {
		QualitySettings.SetQualityLevel(level);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(storageKey, level);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
