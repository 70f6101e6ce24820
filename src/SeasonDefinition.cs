/*
 * Describes one season or tournament asset: teams, optional group phase, KO settings and trophy
 * art. Unlock state rests on a watched-video counter stored in the plist under "WatchedVideos_"
 * plus seasonName, which the video methods read and bump. roundTable stays empty until
 * BuildRoundTable fills it with a round-robin schedule.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
The group phase teams are stored in a single dimensional array.
You can make the array work like a matrix by using some simple arithmetic:

GroupStage Layer:
	team = GroupNumber * TeamsPerGroup + TeamNumber;
 */
[Serializable]
public class GroupPhase
{
	public bool hasGroupPhase = false;
	public int groups = 0; // number of groups
	public int teamsPerGroup = 0; // teams contesting in that group

	/// <summary>
	/// Flat array indexed as group * teamsPerGroup + team; with 4 teams per group, group 1 team 2
	/// is slot 6.
	/// </summary>
	public TeamDefinition[] groupPhaseTeams;
}

[Serializable]
public class SeasonDefinition : ScriptableObject
{
	public string seasonName;
	public Sprite spriteLogo;

	// tournament?
	public bool isLeague;
	public bool isSeason;
	public bool isQuickGameEligible;
	public PlatformSpecificString achievementID;

	// Infos
	public string info;

	// Bundesliga, Seasons
	public int rounds;

	// KO
	public int KoTeams;
	public int KoBestof;

	// Trophy was won? Adjust texture
	public bool showPokale;
	public Texture2D trophyTexture;

	public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenFree;
	public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenPaid;

    // teams
    public List<TeamDefinition> teams;

	public GroupPhase groupPhase;
	// calculated table filled when new game started
	[HideInInspector]
	public int[,] roundTable;

	public bool IsLocked() {
		if (RequiresVideoWatchToUnlock()) {
			return true;
		}
		return false;
    }

	/// <summary>
	/// Compares the asset's object name, not seasonName, with the literal.
	/// </summary>
	public bool isEM {
		get {
			return this.name == "SeasonEM";
		}
	}
	/// <summary>
	/// Measures against the free-install requirement whatever the install type; a requirement of 0
	/// or less never locks, since the stored count defaults to 0.
	/// </summary>
	public bool RequiresVideoWatchToUnlock() {
		int reqViedoNum = requiredVideosToUnlockWhenFree.value;
		Debug.Log("SeasonDefinition num: " + reqViedoNum);
		Debug.Log("SeasonDefinition n: " + GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + seasonName, 0));
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + seasonName, 0) < reqViedoNum;
	}

	public int GetWatchedVideos() {
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + seasonName, 0);
	}

	/// <summary>
	/// Uses the paid requirement unless the first install was FREE, then clamps at 0, so 3 required
	/// and 5 watched gives 0.
	/// </summary>
	public int GetVideosToWatchLeft() {
		int reqViedoNum = requiredVideosToUnlockWhenPaid.value;
		if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE) {
			reqViedoNum = requiredVideosToUnlockWhenFree.value;
		}
		if (reqViedoNum <= 0)
			return 0;

		int ret = reqViedoNum - GetWatchedVideos();
		if (ret < 0) {
			ret = 0;
		}
		return ret;
	}

	public void IncWatchedVideos() {
		GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("WatchedVideos_" + seasonName, 1);
	}

	/// <summary>
	/// Fills s[round, team] with that team's opponent in that round; for odd n a phantom team n is
	/// added and each pairing with it becomes -1. Traced for n=4 the rows are 3,2,1,0 then 2,3,0,1
	/// then 1,0,3,2.
	/// </summary>
	void roundrobin (int[,] s, int n)
	{
		int i, j;
		int rounds, teams;

		if(n % 2 != 0)
			teams = n + 1;
		else
			teams = n;

		if(n % 2 != 0)
			rounds = n;
		else
			rounds = n - 1;

		for (i = 0; i < rounds; i++)
		{
			for (j = 0; j < i; j++)
				s[i, j] = (rounds + i - j + 1 + teams) % teams;

			for (j = i; j < n; j++)
				s[i, j] = (rounds + i - j + teams) % teams;
		}
		i = 0;
		// Moves a row's column-j opponent into column 0 and writes 0 there, stepping two rows back
		// modulo rounds each pass.
		for (j = teams - 2; j > 0; j--)
		{
			i = (i - 2 + rounds) % rounds;
			s[i, 0] = s[i, j];
			s[i, j] = 0;
		}

		if(teams != n)
		{
			for(j = 0; j < rounds; j++)
				s[j, j] = -1;
		}
	}

	public void BuildRoundTable()
	{
		// Sized by the full team count even with a group phase, where only the teamsPerGroup-wide
		// top-left block is written and the rest stays 0.
		roundTable = new int[teams.Count, teams.Count];

		if (groupPhase.hasGroupPhase)
		{
			roundrobin(roundTable, groupPhase.teamsPerGroup);
		}
		else
		{
			roundrobin(roundTable, teams.Count);
		}
	}

	public TeamDefinition GetGroupPhaseTeam(int group, int team)
	{
		int pos = group * groupPhase.teamsPerGroup + team;
		if (pos >= groupPhase.groupPhaseTeams.Length)
			return null;

		return groupPhase.groupPhaseTeams[group * groupPhase.teamsPerGroup + team];
	}
}
