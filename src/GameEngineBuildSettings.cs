using UnityEngine;

/// <summary>
/// The build configurations of the game, one of them active; loaded from
/// Resources/GameEngineBuildSettings.
/// </summary>
public class GameEngineBuildSettings : ScriptableObject
{
	public string activeConfigurationName;
	public GameEngineBuildConfiguration[] configurations;

	public static GameEngineBuildSettings getPrefab()
	{
		return Resources.Load<GameEngineBuildSettings>("GameEngineBuildSettings");
	}

	/// <summary>
	/// The configuration named by activeConfigurationName, or null when there is none.
	/// </summary>
	public GameEngineBuildConfiguration GetActiveConfiguration()
	{
		if (configurations == null)
		{
			return null;
		}
		foreach (GameEngineBuildConfiguration configuration in configurations)
		{
			if (configuration.configurationName == activeConfigurationName)
			{
				return configuration;
			}
		}
		return null;
	}
}
