/*
 * Data for one game mode, extending the engine definition with season filtering, a storage key
 * prefix and mode flags.
 */
using UnityEngine;


public class GameModeDefinition : GameEngineGameModeDefinition
{
	public GameMode gameMode;
	public string gameSettingsStorageKeyPrefix;

	public SeasonDefinition[] filterSeasons;
	public string seasonsMenuTitle;
	[HideInInspector]
	public SeasonDefinition seasonDefinition;

	public bool partyMode;
	public bool recordingSupported;
}
