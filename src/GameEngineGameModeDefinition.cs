using UnityEngine;

/// <summary>
/// Base asset of a game mode.
/// </summary>
public class GameEngineGameModeDefinition : ScriptableObject
{
	public enum GameMode
	{
		SOCCER
	}
}
