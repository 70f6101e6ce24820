using UnityEngine;

/// <summary>
/// The downloaded app config's values and its download state, as GameEngineAppConfig holds them.
/// </summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
	public GameEnginePropertyList plist { get { return GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig; } }
	public bool isDownloading { get { return GameEngineSingleton<GameEngineAppConfig>.Instance.isDownloading; } }
	public bool hasDownloaded { get { return GameEngineSingleton<GameEngineAppConfig>.Instance.hasDownloaded; } }
}
