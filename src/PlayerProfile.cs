using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's choices for the next match and the game's data lists (seasons, game modes,
/// teams), which come from the prefab.
/// </summary>
[Prefab]
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
	public List<SeasonDefinition> seasonDefinitions;
	public List<GameModeDefinition> gameModeDefinitions;
	public List<TeamDefinition> teamDefinitions;

	/// <summary>
	/// Name of the menu the main menu opens after a game; empty or null for none.
	/// </summary>
	[HideInInspector]
	public string returnToMenuAfterGame = string.Empty;

	[HideInInspector]
	public GameModeDefinition selectedGameModeDefinition;
	[HideInInspector]
	public TeamDefinition selectedTeam1;
	[HideInInspector]
	public TeamDefinition selectedTeam2;

	/// <summary>
	/// Kit index of team 1 and team 2, see ChangeCharacterColor.
	/// </summary>
	[HideInInspector]
	public int[] teamColors = new int[2];

	/// <summary>
	/// Difficulty 0 easy to 3 pro.
	/// </summary>
	[HideInInspector]
	public int level;

	/// <summary>
	/// Match length index: 0 is 4 minutes, 1 is 6, 2 is 8, 3 is 16, 4 is 2.
	/// </summary>
	[HideInInspector]
	public int time;

	/// <summary>
	/// Number of human players; playersTeam holds the team of each.
	/// </summary>
	[HideInInspector]
	public int players;
	[HideInInspector]
	public Game.Team[] playersTeam = new Game.Team[4];

	[HideInInspector]
	public bool demo;
	[HideInInspector]
	public bool autoRun;
	[HideInInspector]
	public bool homeMatch;

	/// <summary>
	/// The party player of the current party match.
	/// </summary>
	[HideInInspector]
	public PartyPlayer partyPlayer;
	[HideInInspector]
	public PartyPlayer[] partyPlayers;

	void Awake()
	{
		partyPlayers = new PartyPlayer[4];
		for (int i = 0; i < partyPlayers.Length; i++)
		{
			partyPlayers[i] = new PartyPlayer(i);
		}
	}

	/// <summary>
	/// Reads level, time, autoRun and the kit indices stored for the selected game mode.
	/// </summary>
	public void LoadGameOptionsForCurrentGameMode()
	{
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		string prefix = selectedGameModeDefinition.gameSettingsStorageKeyPrefix + ".";

		level = plist.getInt(prefix + "Level", 1);
		// The 2-minute match is offered only in party mode, so it is party mode's default.
		time = plist.getInt(prefix + "Time", selectedGameModeDefinition.partyMode ? 4 : 0);
		autoRun = plist.getBool(prefix + "AutoRun", false);
		teamColors[0] = plist.getInt(prefix + "TeamColor1", 0);
		teamColors[1] = plist.getInt(prefix + "TeamColor2", 1);
	}

	/// <summary>
	/// Stores level, time, autoRun and the kit indices for the selected game mode and writes the
	/// storage file.
	/// </summary>
	public void SaveGameOptionsForCurrentGameMode()
	{
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		string prefix = selectedGameModeDefinition.gameSettingsStorageKeyPrefix + ".";

		plist.setInt(prefix + "Level", level);
		plist.setInt(prefix + "Time", time);
		plist.setBool(prefix + "AutoRun", autoRun);
		plist.setInt(prefix + "TeamColor1", teamColors[0]);
		plist.setInt(prefix + "TeamColor2", teamColors[1]);

		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	/// <summary>
	/// The season whose asset name is name, or null.
	/// </summary>
	public SeasonDefinition GetSeasonByName(string name)
	{
		return seasonDefinitions.Find(x => x.name == name);
	}

	/// <summary>
	/// The team whose number is no, or null.
	/// </summary>
	public TeamDefinition GetTeamByUniqueId(int no)
	{
		return teamDefinitions.Find(x => x.no == no);
	}

	/// <summary>
	/// Rank of p in the current round among the enabled party players: 1 plus the number of them
	/// with a better goal difference, or the same difference and more goals. Equal players share a
	/// rank.
	/// </summary>
	public int ComputeRankingRound(PartyPlayer p)
	{
		return ComputeRanking(p, x => x.goalsSelfRound, x => x.goalsOtherRound);
	}

	/// <summary>
	/// As ComputeRankingRound, over the goals of all rounds.
	/// </summary>
	public int ComputeRankingTotal(PartyPlayer p)
	{
		return ComputeRanking(p, x => x.goalsSelfTotal, x => x.goalsOtherTotal);
	}

	int ComputeRanking(PartyPlayer p, Func<PartyPlayer, int> goalsSelf, Func<PartyPlayer, int> goalsOther)
	{
		int rank = 1;
		foreach (PartyPlayer other in partyPlayers)
		{
			if (other != p && other.isEnabled && IsBetter(goalsSelf(other), goalsOther(other), goalsSelf(p), goalsOther(p)))
			{
				rank++;
			}
		}
		return rank;
	}

	static bool IsBetter(int self1, int other1, int self2, int other2)
	{
		int difference1 = self1 - other1;
		int difference2 = self2 - other2;
		return difference1 > difference2 || (difference1 == difference2 && self1 > self2);
	}
}
