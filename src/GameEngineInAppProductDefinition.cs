using System;

/// <summary>
/// An in-app product of a build configuration.
/// </summary>
[Serializable]
public class GameEngineInAppProductDefinition
{
	public string identifier;
	public bool isConsumable;
	public bool disablesAds;
}
