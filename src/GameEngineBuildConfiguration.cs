using System;

/// <summary>
/// One build configuration: the app's name and version, where its app config lives and which
/// features and in-app products it has.
/// </summary>
[Serializable]
public class GameEngineBuildConfiguration
{
	public string configurationName;
	public string appName;
	public string gameVersion;
	public string appConfigBucket;
	public string appConfigVersion;
	public string appStoreURL;
	public string android_googleLicenseKey;
	public bool inAppSupported;
	public bool moreGamesSupported;
	public bool audioSettingSupported;
	public bool leaderboardsSupported;
	public bool touchSupported;
	public GameEngineInAppProductDefinition[] inAppProducts;
	public GameConfiguration gameConfiguration;
}
