/*
 * Drives the season manager through a league, a cup and a group tournament, and checks what it
 * stores. Play loops getOpponent and simuRound until isSeasonFinished, and the facts then read
 * back team values, knock-out cells, trophies and result text. Cell, Trophies and Result turn the
 * manager's ref-parameter calls into return values, and Winner works out a series winner from the
 * best-of count. Build wires up UI components by reflection so the card and node display code can
 * run. Party sets the plist keys and registers the Menu and Game scenes that the party-mode facts
 * play through. All of them share the engine singletons, so Manager initializes the engine first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Key = SeasonManager.StorageKey;
using Trophy = SeasonManager.Trophy;

public class SeasonTests : TestWorld
{
	/// <summary>
	/// Shortcuts to the shared singletons; every fact reads and writes the same profile and storage
	/// property list through them.
	/// </summary>
	static PlayerProfile Profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }
	static GameEnginePropertyList Plist { get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; } }

	static SeasonManager Manager()
	{
		// The engine is initialized before the season manager is fetched, so the profile and
		// storage it reads already exist.
		GameEngineSingleton<GameEngine>.Initialize();
		return GameEngineSingleton<SeasonManager>.Instance;
	}

	static SeasonDefinition Season(string name) { return Profile.GetSeasonByName(name); }

	/// <summary>
	/// List.Find returns the first mode whose name contains the text, or null when none does.
	/// </summary>
	static GameModeDefinition Mode(string name) { return Profile.gameModeDefinitions.Find(g => g.name.Contains(name)); }

	/// <summary>
	/// Reads bracket column x, slot y through loadSeasonKO's ref parameters. The locals start as
	/// null teams and zero wins, so the tuple keeps those for any ref the call does not set.
	/// </summary>
	static (TeamDefinition t1, TeamDefinition t2, int w1, int w2) Cell(SeasonManager m, SeasonDefinition s, int x, int y)
	{
		TeamDefinition t1 = null, t2 = null;
		int w1 = 0, w2 = 0;
		m.loadSeasonKO(s, x, y, ref t1, ref t2, ref w1, ref w2);
		return (t1, t2, w1, w2);
	}

	static TeamDefinition Winner(SeasonManager m, SeasonDefinition s, int x, int y)
	{
		var c = Cell(m, s, x, y);
		// Wins needed to take a series: best of 3 gives 3/2+1 = 2, best of 1 gives 1. The result
		// is null while neither side has reached it.
		int best = s.KoBestof / 2 + 1;
		return c.w1 == best ? c.t1 : c.w2 == best ? c.t2 : null;
	}

	/// <summary>Plays the user's matches to the season's end; the opponents met.</summary>
	static List<TeamDefinition> Play(SeasonManager m, SeasonDefinition s, TeamDefinition user, Game.Team won)
	{
		var met = new List<TeamDefinition>();
		// The cap of 20 opponents ends the loop even if the season never reports itself finished.
		while (!m.isSeasonFinished(s) && met.Count < 20)
		{
			bool home = false;
			TeamDefinition opponent = m.getOpponent(s, user, ref home);
			met.Add(opponent);
			// The same Game.Team value picks the score: Team1 is sent as 2:0 and Team2 as 0:2.
			m.simuRound(s, user, opponent, won, won == Game.Team.Team1 ? 2 : 0, won == Game.Team.Team1 ? 0 : 2);
		}
		return met;
	}

	static Trophy[] Trophies(SeasonManager m, SeasonDefinition s, TeamDefinition team)
	{
		// getTrophies fills three slots, and any slot it leaves alone stays Trophy.None.
		Trophy a = Trophy.None, b = Trophy.None, c = Trophy.None;
		m.getTrophies(s, team, ref a, ref b, ref c);
		return new[] { a, b, c };
	}

	static string Result(SeasonManager m, SeasonDefinition s)
	{
		string text = null;
		m.GetSeasonResult(s, ref text);
		return text;
	}

	[Fact]
	public void LeagueGivesEachRoundItsOpponentAndStoresTheFinish()
	{
		// The random seed fixes the results of the rounds the manager simulates for the other
		// teams.
		UnityEngine.Random.InitState(1);
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague");
		TeamDefinition user = league.teams[4];
		var met = new List<TeamDefinition>();
		while (!m.isSeasonFinished(league))
		{
			int round = m.loadSeasonValue(league, Key.SeasonRound);
			// home starts as the opposite of what is expected, so the assertion two lines down
			// passes only if getOpponent writes it: the user plays at home in even rounds.
			bool home = !(round % 2 == 0);
			TeamDefinition opponent = m.getOpponent(league, user, ref home);
			Assert.Equal(round % 2 == 0, home);
			met.Add(opponent);
			m.simuRound(league, user, opponent, Game.Team.Team1, 2, 1);
		}

		// Nine teams: round 5 is the user's bye and is simulated with round 4.
		Assert.Equal(new[] { 5, 6, 7, 8, 1, 2, 3, 0 }.Select(i => league.teams[i]), met);
		// Every team has eight games, including those whose bye falls in a round the user plays.
		Assert.All(league.teams, t => Assert.Equal(8, m.loadSeasonTeamValue(league, t, Key.SeasonGames)));
		int Sum(Key k) { return league.teams.Sum(t => m.loadSeasonTeamValue(league, t, k)); }
		// Across the league each win has a matching loss, and points are 3 per win plus 1 per
		// draw. The user's 8 wins give 8 × 3 = 24.
		Assert.Equal(Sum(Key.SeasonWon), Sum(Key.SeasonLost));
		Assert.Equal(3 * Sum(Key.SeasonWon) + Sum(Key.SeasonDraw), Sum(Key.SeasonPoints));
		Assert.Equal(24, m.loadSeasonTeamValue(league, user, Key.SeasonPoints));
		Assert.Equal(user, m.sortSeason(league, user)[0]);
		Assert.Equal(1, m.getSeasonLastFinishingRank(league));
		Assert.Equal(1, m.loadSeasonValue(league, Key.ProgressCompleted));
		Assert.Equal(new[] { Trophy.Gold, Trophy.None, Trophy.None }, Trophies(m, league, user));
		// Rank 1 in a finished league gives Gold in the first trophy slot and the winner's text.
		Assert.Equal("CONGRATULATIONS ... YOU ARE THE WINNER", Result(m, league));

		// A finished league ignores further rounds.
		m.simuRound(league, user, met[0], Game.Team.Team1, 1, 0);
		// The extra simuRound after the finish leaves the user at eight games.
		Assert.Equal(8, m.loadSeasonTeamValue(league, user, Key.SeasonGames));
	}

	[Fact]
	public void LeagueEndingOnTheUsersRestRecordsTheFinishOnce()
	{
		UnityEngine.Random.InitState(1);
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague");
		// The user's eight rounds are played, and the season then finishes on a round the user
		// sits out.
		TeamDefinition user = league.teams[8];     // rests in round 9, the last
		Assert.Equal(8, Play(m, league, user, Game.Team.Team1).Count);
		int gold = 0, silver = 0, bronze = 0;
		m.getTrophiesCount(league, ref gold, ref silver, ref bronze);
		// Only one gold is counted, so the finish was recorded once even though the last round had
		// no user match.
		Assert.Equal(1, gold);
		Assert.Equal(new[] { Trophy.Gold, Trophy.None, Trophy.None }, Trophies(m, league, user));
	}

	[Fact]
	public void LeagueTableGivesTheUserTiesAndShowsRankMovement()
	{
		UnityEngine.Random.InitState(2);
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague");
		TeamDefinition user = league.teams[3];
		// The user and another team share 3 points, and a third team leads with 4. In the expected
		// order the user comes before the tied team.
		m.saveSeasonTeamValue(league, user, Key.SeasonPoints, 3);
		m.saveSeasonTeamValue(league, league.teams[1], Key.SeasonPoints, 3);
		m.saveSeasonTeamValue(league, league.teams[4], Key.SeasonPoints, 4);

		List<TeamDefinition> table = m.sortSeason(league, user);
		Assert.Equal(new[] { 5, 4, 2, 9, 8, 3, 7, 6, 1 }, table.Select(t => t.no));
		// A first sort has nothing to compare against, so every rankRelative is zero.
		Assert.All(table, t => Assert.Equal(0, t.rankRelative));

		bool home = false;
		// Team2 with 0:1 is a loss for the user, who stays on 3 points with one defeat.
		m.simuRound(league, user, m.getOpponent(league, user, ref home), Game.Team.Team2, 0, 1);
		List<TeamDefinition> after = m.sortSeason(league, user);
		Assert.Equal(3, user.points);
		Assert.Equal(1, user.lost);
		foreach (TeamDefinition t in after.Where(t => t != league.teams[0]))    // team 0 had the bye
			Assert.Equal(table.IndexOf(t) - after.IndexOf(t), t.rankRelative);
		Assert.Contains(after, t => t.rankRelative != 0);
	}

	[Fact]
	public void CupSeedsFromTheTableAndPlaysTheSeriesRoundByRound()
	{
		UnityEngine.Random.InitState(3);
		SeasonManager m = Manager();
		SeasonDefinition cup = Season("SeasonCup");
		TeamDefinition user = cup.teams[7];
		// Teams 0 to 3 get 10, 9, 8 and 7 points, which puts them ahead of the user in the
		// seeding.
		for (int i = 0; i < 4; i++)
			m.saveSeasonTeamValue(cup, cup.teams[i], Key.SeasonPoints, 10 - i);

		bool home = true;
		// The first getOpponent call is made before sortSeason, and the bracket checked below is
		// already seeded from the table.
		TeamDefinition opponent = m.getOpponent(cup, user, ref home);
		List<TeamDefinition> table = m.sortSeason(cup, user);
		// The user has no points and is placed fifth, right behind the four teams that have
		// points.
		Assert.Equal(user, table[4]);
		// Each row is column, slot, home seed and away seed, with seeds counted from 1 in the
		// table: slot (1,0) is 1 v 8, (1,1) is 4 v 5, (5,0) is 2 v 7 and (5,1) is 3 v 6.
		int[,] seeds = { { 1, 0, 1, 8 }, { 1, 1, 4, 5 }, { 5, 0, 2, 7 }, { 5, 1, 3, 6 } };
		for (int i = 0; i < 4; i++)
		{
			var c = Cell(m, cup, seeds[i, 0], seeds[i, 1]);
			Assert.Equal((table[seeds[i, 2] - 1], table[seeds[i, 3] - 1]), (c.t1, c.t2));
		}
		Assert.Equal(table[3], opponent);
		// As seed 5 the user is the away side against seed 4.
		Assert.False(home);

		// The user is the away side: scores are kept from the home side's view.
		m.simuRound(cup, user, opponent, Game.Team.Team1, 2, 1);
		// After two games the series stands 1-1, so nothing has moved on to the semi-final yet.
		m.simuRound(cup, user, opponent, Game.Team.Team2, 0, 3);
		Assert.Null(Cell(m, cup, 2, 0).t1);
		m.simuRound(cup, user, opponent, Game.Team.Team1, 1, 0);
		// Scores are stored from the home side's view: the user's 2:1 win is stored as "1 : 2",
		// the 0:3 loss as "3 : 0" and the 1:0 win as "0 : 1". That makes the user 2-1 winner of a
		// best-of-three.
		Assert.Equal("1 : 2,  3 : 0,  0 : 1", m.loadSeasonKOscores(cup, 1, 1));
		Assert.Equal(user, Winner(m, cup, 1, 1));

		// The rest of the round is simulated and the winners move on; the final waits.
		Assert.Equal((Winner(m, cup, 1, 0), user), (Cell(m, cup, 2, 0).t1, Cell(m, cup, 2, 0).t2));
		Assert.Equal((Winner(m, cup, 5, 0), Winner(m, cup, 5, 1)), (Cell(m, cup, 4, 0).t1, Cell(m, cup, 4, 0).t2));
		// The final in column 3 stays empty while the user still has a semi-final to play.
		Assert.Null(Cell(m, cup, 3, 0).t1);
		Assert.Equal(Winner(m, cup, 1, 0), m.getOpponent(cup, user, ref home));

		// Out in the semi-final: all the rest is simulated.
		Assert.Equal(new[] { Winner(m, cup, 1, 0), Winner(m, cup, 1, 0) }, Play(m, cup, user, Game.Team.Team2));
		// After the user is knocked out, the final is filled from the two semi-finals and decided
		// without the user.
		Assert.Equal((Winner(m, cup, 2, 0), Winner(m, cup, 4, 0)), (Cell(m, cup, 3, 0).t1, Cell(m, cup, 3, 0).t2));
		Assert.NotNull(Winner(m, cup, 3, 0));
		// Going out in knock-out round 2 gives finishing rank 3, which is a Bronze trophy and the
		// third-place text.
		Assert.Equal(2, m.getSeasonLastFinishingKORound(cup));
		Assert.Equal(3, m.getSeasonLastFinishingRank(cup));
		Assert.Equal(Trophy.Bronze, Trophies(m, cup, user)[0]);
		Assert.Equal(1, m.loadSeasonValue(cup, Key.ProgressCompleted));
		Assert.Equal("CONGRATULATIONS ... YOU WON THIRD PLACE", Result(m, cup));
	}

	[Fact]
	public void SeasonResultTextNamesEachOutcome()
	{
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague"), cup = Season("SeasonCup"), em = Season("SeasonEM");
		// Values are saved straight into storage, with no rounds played, to pick each branch of
		// the result text.
		m.saveSeasonValue(league, Key.SeasonLastFinishingRank, 5);
		Assert.Equal("YOUR RANK: 5", Result(m, league));
		m.saveSeasonValue(cup, Key.SeasonLastFinishingRank, 999);
		m.saveSeasonValue(cup, Key.SeasonLastFinishingKORound, 1);
		// In the cup, knock-out round 1 is named the quarterfinals.
		Assert.Equal("CONGRATULATIONS ... KO ROUND REACHED: QUARTERFINALS", Result(m, cup));
		// A group rank is no podium while the knock-out was not reached.
		m.saveSeasonValue(em, Key.SeasonLastFinishingRank, 2);
		Assert.Equal("SORRY, NOT QUALIFIED FOR KO ROUNDS", Result(m, em));
		m.saveSeasonValue(em, Key.SeasonQualifiedKO, 1);
		m.saveSeasonValue(em, Key.SeasonLastFinishingRank, 999);
		m.saveSeasonValue(em, Key.SeasonLastFinishingKORound, 1);
		// In the group tournament, knock-out round 1 is named the round of last 16 once
		// qualification is set.
		Assert.Equal("CONGRATULATIONS ... KO ROUND REACHED: ROUND OF LAST 16", Result(m, em));
	}

	[Fact]
	public void GroupTournamentBuildsTheBracketFromGroupRanksAndBestThirds()
	{
		UnityEngine.Random.InitState(4);
		SeasonManager m = Manager();
		SeasonDefinition em = Season("SeasonEM");
		TeamDefinition user = em.teams[0];
		var met = new List<TeamDefinition>();
		for (int r = 0; r < 3; r++)
		{
			bool home = false;
			// The group opponents come in reverse team order: teams 3, 2, then 1.
			met.Add(m.getOpponent(em, user, ref home));
			m.simuRound(em, user, met[r], Game.Team.Team1, 1, 0);
		}
		Assert.Equal(new[] { em.teams[3], em.teams[2], em.teams[1] }, met);
		// The group phase has three rounds for every team, and the other groups' matches are
		// simulated alongside the user's.
		Assert.All(em.teams, t => Assert.Equal(3, m.loadSeasonTeamValue(em, t, Key.SeasonGames)));
		Assert.Equal(1, m.getSeasonLastFinishingRank(em));
		Assert.True(m.qualifiedForKOphase(em));

		int group = -1;
		// sortSeasonEM returns all six group tables one after another, four teams each, and writes
		// the user's group index into group.
		List<TeamDefinition> groups = m.sortSeasonEM(em, user, ref group);
		Assert.Equal(0, group);
		for (int g = 0; g < 6; g++)
			Assert.Equal(em.groupPhase.groupPhaseTeams.Skip(g * 4).Take(4).OrderBy(t => t.no), groups.Skip(g * 4).Take(4).OrderBy(t => t.no));
		// at(g, rank) reads one group's table: rank 1 of group 2 is groups[2 * 4 + 0].
		Func<int, int, TeamDefinition> at = (g, rank) => groups[g * 4 + rank - 1];
		Assert.Equal((at(0, 2), at(2, 2)), (Cell(m, em, 0, 0).t1, Cell(m, em, 0, 0).t2));
		Assert.Equal((at(5, 1), at(4, 2)), (Cell(m, em, 0, 3).t1, Cell(m, em, 0, 3).t2));
		Assert.Equal((at(4, 1), at(3, 2)), (Cell(m, em, 6, 1).t1, Cell(m, em, 6, 1).t2));
		Assert.Equal((at(1, 2), at(5, 2)), (Cell(m, em, 6, 3).t1, Cell(m, em, 6, 3).t2));
		// Four group winners, the user among them, take the first side of slots (0,1), (0,2),
		// (6,0) and (6,2).
		Assert.Equal(new[] { at(3, 1), at(1, 1), at(2, 1), user }, new[] { Cell(m, em, 0, 1).t1, Cell(m, em, 0, 2).t1, Cell(m, em, 6, 0).t1, Cell(m, em, 6, 2).t1 });
		var bracket = new[] { 0, 6 }.SelectMany(x => Enumerable.Range(0, 4).SelectMany(y => new[] { Cell(m, em, x, y).t1, Cell(m, em, x, y).t2 })).ToList();
		// The 16 bracket places are all different teams, and four of them are third-placed teams,
		// the ones at index 2 of their group.
		Assert.Equal(16, bracket.Distinct().Count());
		Assert.Equal(4, bracket.Count(t => groups.IndexOf(t) % 4 == 2));

		// Best of one: a win moves the user on, a loss ends it all.
		bool atHome = false;
		Assert.Equal(Cell(m, em, 6, 2).t2, m.getOpponent(em, user, ref atHome));
		Assert.True(atHome);
		// The knock-out is best of one, so a single 2:0 win moves the user into column 5 against
		// the winner of the neighbouring slot (6,3).
		m.simuRound(em, user, Cell(m, em, 6, 2).t2, Game.Team.Team1, 2, 0);
		Assert.Equal((user, Winner(m, em, 6, 3)), (Cell(m, em, 5, 1).t1, Cell(m, em, 5, 1).t2));
		// A cell in the other half of the bracket is filled as well, so the whole round was
		// played.
		Assert.NotNull(Cell(m, em, 1, 0).t1);
		// One loss ends the user's run, and the rest of the tournament is then simulated up to a
		// decided final.
		Assert.Equal(new[] { Winner(m, em, 6, 3) }, Play(m, em, user, Game.Team.Team2));
		Assert.NotNull(Winner(m, em, 3, 0));
		Assert.Equal("CONGRATULATIONS ... KO ROUND REACHED: QUARTERFINALS", Result(m, em));
	}

	[Fact]
	public void GroupTournamentSimulatesTheWholeKnockOutForAUserNotQualified()
	{
		UnityEngine.Random.InitState(5);
		SeasonManager m = Manager();
		SeasonDefinition em = Season("SeasonEM");
		TeamDefinition user = em.teams[5];
		// Three group defeats leave the user fourth in the group, so the season finishes with no
		// knock-out games for the user.
		Assert.Equal(3, Play(m, em, user, Game.Team.Team2).Count);
		Assert.Equal(4, m.getSeasonLastFinishingRank(em));
		Assert.False(m.qualifiedForKOphase(em));
		Assert.True(m.isSeasonFinished(em));
		Assert.NotNull(Winner(m, em, 3, 0));
		Assert.Equal("SORRY, NOT QUALIFIED FOR KO ROUNDS", Result(m, em));
	}

	[Fact]
	public void ResetSeasonStartsAgainAndTrophiesKeepTheBestThree()
	{
		UnityEngine.Random.InitState(6);
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague"), cup = Season("SeasonCup");
		TeamDefinition user = league.teams[4];
		Play(m, league, user, Game.Team.Team1);
		// ResetSeason sets the round back to 1 and clears every team's points, but the trophies
		// already won are kept.
		m.ResetSeason(league);
		Assert.Equal(1, m.loadSeasonValue(league, Key.SeasonRound));
		Assert.False(m.isSeasonFinished(league));
		Assert.All(league.teams, t => Assert.Equal(0, m.loadSeasonTeamValue(league, t, Key.SeasonPoints)));
		Assert.Equal(8, Play(m, league, user, Game.Team.Team1).Count);
		// The second title adds a second Gold, and the count now reports two golds.
		Assert.Equal(new[] { Trophy.Gold, Trophy.Gold, Trophy.None }, Trophies(m, league, user));
		int gold = 0, silver = 0, bronze = 0;
		m.getTrophiesCount(league, ref gold, ref silver, ref bronze);
		Assert.Equal((2, 0, 0), (gold, silver, bronze));
		m.getTrophiesCount(cup, ref gold, ref silver, ref bronze);
		// Trophy counts are kept per season, so the cup has none yet.
		Assert.Equal((0, 0, 0), (gold, silver, bronze));

		// A cup reset seeds a fresh bracket.
		TeamDefinition cupUser = cup.teams[0];
		Play(m, cup, cupUser, Game.Team.Team1);
		Assert.Equal(Trophy.Gold, Trophies(m, cup, cupUser)[0]);
		m.ResetSeason(cup);
		Assert.False(m.isSeasonFinished(cup));
		bool home = false;
		// After the reset, getOpponent works again on a newly seeded bracket, and the semi-final
		// cell is empty.
		Assert.NotNull(m.getOpponent(cup, cupUser, ref home));
		Assert.Null(Cell(m, cup, 2, 0).t1);

		GameModeDefinition quick = Mode("QuickGame");
		// Five trophies are saved for one team in the quick game.
		foreach (Trophy t in new[] { Trophy.Bronze, Trophy.Gold, Trophy.Silver, Trophy.Bronze, Trophy.Gold })
			m.saveTrophy(quick, user, t);
		Trophy a = Trophy.None, b = Trophy.None, c = Trophy.None;
		m.getTrophies(quick, user, ref a, ref b, ref c);
		// Only the best three come back, ordered Gold, Gold, Silver, while getTrophiesCount below
		// counts all five saves: 2 gold, 1 silver, 2 bronze.
		Assert.Equal((Trophy.Gold, Trophy.Gold, Trophy.Silver), (a, b, c));
		m.getTrophies(quick, league.teams[0], ref a, ref b, ref c);
		Assert.Equal((Trophy.None, Trophy.None, Trophy.None), (a, b, c));
		m.getTrophiesCount(quick, ref gold, ref silver, ref bronze);
		Assert.Equal((2, 1, 2), (gold, silver, bronze));
		m.getTrophiesCount(Mode("PartyMode"), ref gold, ref silver, ref bronze);
		Assert.Equal((0, 0, 0), (gold, silver, bronze));
	}

	[Fact]
	public void WinsUnlockTheAchievementOnceRaiseTheWorldRankingAndProgressAddsUp()
	{
		SeasonManager m = Manager();
		TeamDefinition a = Profile.GetTeamByUniqueId(1), b = Profile.GetTeamByUniqueId(2);   // ratings 202 and 204
		// The running world-ranking score goes 444, then 444 + 188 = 632.
		m.submitScoreAndAchievement(a, b, 2, 1);    // (200 + 2 + 20) * 2
		m.submitScoreAndAchievement(b, a, -1, 0);   // 200 - 2 - 10
		Assert.Single(Log.Split('\n'), l => l.Contains("unlock achievement " + Defs.achievementFirstWin));
		Assert.Contains("submit score 444 to " + Defs.leaderboardWorldRankings, Log);
		Assert.Contains("submit score 632 to " + Defs.leaderboardWorldRankings, Log);
		// With leaderboards turned off, the third result is still added to the stored total (834)
		// but is not submitted.
		GameEngine.buildConfiguration.leaderboardsSupported = false;
		m.submitScoreAndAchievement(a, b, 0, 0);
		Assert.DoesNotContain("submit score 834", Log);
		Assert.Equal(834, m.loadValue(Key.LeaderboardWorldRankings));
		// All three results count as won games, yet the first-win achievement shows up only once
		// in the log.
		Assert.Equal(3, m.loadValue(Key.GamesWon));

		foreach (string mode in new[] { "Tutorial", "Shootout", "PartyMode" })
			m.saveProgress(Mode(mode));
		m.saveProgress(Season("SeasonEM"));
		m.submitGameProgress();
		// Four modes and seasons saved as progress are reported together by submitGameProgress.
		Assert.Contains("game progress 15", Log);
	}

	[Fact]
	public void WatchedVideosUnlockTeamsAndSeasonsPerInstallType()
	{
		Manager();
		GameEngineStorage storage = GameEngineSingleton<GameEngineStorage>.Instance;
		storage.appFirstInstallType = GameEngineStorage.InstallType.FREE;
		TeamDefinition team = Profile.GetTeamByUniqueId(3);
		team.requiredVideosToUnlockWhenFree.defaultValue = 2;
		team.requiredVideosToUnlockWhenPaid.defaultValue = 1;
		// The second flag pair only needs videos once videoLockedForQuickGame is set.
		Assert.True(team.RequiresVideoWatchToUnlock(true, false));
		Assert.False(team.RequiresVideoWatchToUnlock(false, true));
		team.videoLockedForQuickGame.defaultValue = true;
		Assert.True(team.RequiresVideoWatchToUnlock(false, true));
		Assert.Equal(2, team.GetVideosToWatchLeft());
		team.IncWatchedVideos();
		// Each watched video lowers the count left: 2 needed, 1 watched, 1 left.
		Assert.Equal(1, team.GetVideosToWatchLeft());
		Assert.True(team.RequiresVideoWatchToUnlock(true, false));
		storage.appFirstInstallType = GameEngineStorage.InstallType.PAID;
		// Under a paid install the one video already watched covers the paid requirement of 1.
		Assert.Equal(0, team.GetVideosToWatchLeft());
		team.IncWatchedVideos();
		team.IncWatchedVideos();
		Assert.False(team.RequiresVideoWatchToUnlock(true, false));
		storage.appFirstInstallType = GameEngineStorage.InstallType.FREE;
		// Three watched videos cover the free requirement of 2, so nothing is left to watch.
		Assert.Equal(0, team.GetVideosToWatchLeft());

		SeasonDefinition cup = Season("SeasonCup");
		cup.requiredVideosToUnlockWhenFree.defaultValue = 1;
		Assert.True(cup.IsLocked());
		// A free install needs one video, so the cup starts locked.
		Assert.Equal(1, cup.GetVideosToWatchLeft());
		storage.appFirstInstallType = GameEngineStorage.InstallType.PAID;
		Assert.Equal(0, cup.GetVideosToWatchLeft());
		cup.IncWatchedVideos();
		cup.IncWatchedVideos();
		// Watched videos unlock the season whichever install type is set.
		Assert.False(cup.IsLocked());
		storage.appFirstInstallType = GameEngineStorage.InstallType.FREE;
		Assert.Equal(0, cup.GetVideosToWatchLeft());
	}

	/// <summary>A live T with each public component field wired to a child.</summary>
	static T Build<T>(params Type[] skip) where T : Component
	{
		// The object stays inactive while fields are wired; AddComponent on an inactive object
		// delays Awake until SetActive(true), so the component starts with every reference already
		// set.
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T node = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			// Fields whose type is in skip stay unset, so the caller can fill them itself.
			if (skip.Contains(f.FieldType))
				continue;
			if (f.FieldType == typeof(Sprite))
				f.SetValue(node, Sprite.Create(null, new Rect(), Vector2.zero));
			else if (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))
			{
				var child = new GameObject(f.Name);
				Component c = typeof(Component).IsAssignableFrom(f.FieldType) ? child.AddComponent(f.FieldType) : null;
				child.transform.SetParent(go.transform);
				// A component field gets the component added to its child; a GameObject field gets
				// the child itself.
				f.SetValue(node, (object)c ?? child);
			}
		}
		go.SetActive(true);
		return node;
	}

	[Fact]
	public void CardsShowLabelsTrophiesAndTheVideoPrompt()
	{
		SeasonManager m = Manager();
		SeasonDefinition league = Season("SeasonLeague");
		// Only the silver count is set, to 2.
		m.saveSeasonValue(league, Key.TrophySilverCount, 2);
		PanelSeasonNode seasonCard = Build<PanelSeasonNode>();
		seasonCard.seasonDefinition = league;
		Assert.Equal(("VALLEY LEAGUE", league.info.ToUpper()), (seasonCard.labelSeasonName.text, seasonCard.labelSeasonInfo.text));
		Assert.Same(league.spriteLogo, seasonCard.imageLogo.sprite);
		Assert.Equal(("0", "2", "0"), (seasonCard.trophyGold.text, seasonCard.trophySilver.text, seasonCard.trophyBronze.text));
		// A trophy with a count shows in full white, and one without, such as gold, is dimmed to
		// alpha 60/255.
		Assert.Equal(Color.white, seasonCard.imageTrophySilver.color);
		Assert.Equal(new Color(1f, 1f, 1f, 60f / 255f), seasonCard.imageTrophyGold.color);

		TeamDefinition team = league.teams[2];
		m.saveTrophy(Mode("QuickGame"), team, Trophy.Silver);
		PanelTeamNode teamCard = Build<PanelTeamNode>();
		// The sprite is set before the team is assigned, so it shows whether the card overwrites
		// the second slot.
		Sprite blank = teamCard.imageTrophy2.sprite = Sprite.Create(null, new Rect(), Vector2.zero);
		teamCard.gameMode = Mode("QuickGame");
		teamCard.teamDefinition = team;
		Assert.Equal((team.nameTeam, "72", "63", "51"), (teamCard.labelTeamName.text, teamCard.labelTeamValueOff.text, teamCard.labelTeamValueDef.text, teamCard.labelTeamValueGoal.text));
		Assert.Same(team.logo, teamCard.imageLogo.sprite);
		// One quick-game Silver fills the first trophy slot and leaves the second one blank.
		Assert.Equal((teamCard.spriteSilver, blank), (teamCard.imageTrophy1.sprite, teamCard.imageTrophy2.sprite));
		Play(m, league, team, Game.Team.Team1);
		teamCard.season = league;
		// The season is set before teamDefinition is assigned again, so the refresh reads that
		// season's trophies and shows the Gold the team just won.
		teamCard.teamDefinition = team;
		Assert.Same(teamCard.spriteGold, teamCard.imageTrophy1.sprite);

		teamCard.UpdateWatchVideo(true, false);
		Assert.False(teamCard.panelWatchVideo.gameObject.activeSelf);
		team.requiredVideosToUnlockWhenFree.defaultValue = 2;
		GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType = GameEngineStorage.InstallType.FREE;
		teamCard.UpdateWatchVideo(true, false);
		Assert.True(teamCard.panelWatchVideo.gameObject.activeSelf);
		// Two videos left gives the plural text, and one left gives the singular.
		Assert.Equal("WATCH 2 VIDEOS TO UNLOCK THIS TEAM", teamCard.labelWatchVideosLeft.text);
		team.IncWatchedVideos();
		teamCard.UpdateWatchVideo(true, false);
		Assert.Equal("WATCH 1 VIDEO TO UNLOCK THIS TEAM", teamCard.labelWatchVideosLeft.text);
		teamCard.UpdateWatchVideo(false, true);
		Assert.False(teamCard.panelWatchVideo.gameObject.activeSelf);

		TeamNode node = Build<TeamNode>();
		node.teamDefinition = team;
		node.isNodeLocked = true;
		// One frame passes so the node can start and fill its labels from the team.
		Frames(1);
		Assert.Equal((team.nameTeam, team.nameTeam.ToUpper()), (node.name, node.labelName.text));
		Assert.Equal("Goal:51  Offense:72  Defense:63", node.stats.text);
		// A locked node shows the lock and the name label but hides the logo and the stats.
		Assert.Equal((true, true, false, false), (node.locked.gameObject.activeSelf, node.labelName.gameObject.activeSelf, node.logo.gameObject.activeSelf, node.stats.gameObject.activeSelf));
		node.SetLocked(false);
		Assert.Equal((false, false, true, true, false), (node.locked.gameObject.activeSelf, node.labelName.gameObject.activeSelf, node.logo.gameObject.activeSelf, node.stats.gameObject.activeSelf, node.isNodeLocked));
		node.logo.sprite = null;
		node.SetLocked(false);
		// With no logo sprite, the name label stays visible even when the node is unlocked.
		Assert.True(node.labelName.gameObject.activeSelf);

		var previewObject = new GameObject("Preview");
		previewObject.SetActive(false);
		previewObject.AddComponent<Button>();
		Image image = previewObject.AddComponent<Image>();
		image.color = new Color(0.5f, 0f, 0f, 1f);
		PanelSeasonSmallPreviewNode preview = previewObject.AddComponent<PanelSeasonSmallPreviewNode>();
		previewObject.SetActive(true);
		// When enabled and not selected, the preview drops its image to alpha 0.2 and keeps the
		// colour.
		Assert.Equal(new Color(0.5f, 0f, 0f, 0.2f), image.color);
		preview.seasonDefinition = league;
		preview.selected = true;
		// Selecting it shows the season logo at full alpha.
		Assert.Equal((league.spriteLogo, new Color(0.5f, 0f, 0f, 1f)), (image.sprite, image.color));
	}
	/// <summary>
	/// Set by the scene callbacks in Party, so after going back to the menu the fact reads
	/// partyMenu again to get the rebuilt menu.
	/// </summary>
	MenuGameModePartyMode partyMenu;
	MenuPause pauseMenu;

	/// <summary>
	/// Prepares the plist and the first players for party mode, then registers and loads the Menu
	/// scene. That scene's menu has four player slots built separately, so Build is told to skip
	/// PartyModePlayer and Dialog fields. The Game scene registered here builds a bare game and the
	/// pause menu used to leave a match.
	/// </summary>
	MenuGameModePartyMode Party(int players, int rightTeam = 10)
	{
		Manager();
		Profile.selectedGameModeDefinition = Mode("PartyMode");
		Plist.setString("PartyMode_LeftSeason", "SeasonLeague");
		Plist.setString("PartyMode_RightSeason", "SeasonCup");
		Plist.setInt("PartyMode_LeftTeam", 1);
		Plist.setInt("PartyMode_RightTeam", rightTeam);
		// Only the first players count are enabled; the later ones keep their previous state.
		for (int i = 0; i < players; i++)
			Profile.partyPlayers[i].isEnabled = true;
		StandIn.RegisterScene("Menu", () =>
		{
			var manager = new GameObject("MenuManager");
			manager.SetActive(false);
			manager.AddComponent<AudioSource>();
			manager.AddComponent<MenuManager>();
			manager.SetActive(true);
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			partyMenu = Build<MenuGameModePartyMode>(typeof(PartyModePlayer), typeof(Dialog));
			partyMenu.prefabDialog = Build<Dialog>();
			partyMenu.prefabDialog.transform.SetParent(prefabs.transform);
			partyMenu.players = Enumerable.Range(0, 4).Select(i => { var p = Build<PartyModePlayer>(); p.index = i; return p; }).ToArray();
			manager.GetComponent<MenuManager>().ShowMenu(partyMenu);
		});
		StandIn.RegisterScene("Game", () =>
		{
			var game = new GameObject("Game");
			game.SetActive(false);
			Game g = game.AddComponent<Game>();
			g.recorder = game.AddComponent<Recorder>();
			g.ball = game.AddComponent<Ball>();
			g.sticks = new Stick[0];
			game.SetActive(true);
			pauseMenu = Build<MenuPause>();
		});
		StandIn.LoadScene("Menu");
		// One frame lets the menu manager show the party menu before it is returned.
		Frames(1);
		return partyMenu;
	}

	[Fact]
	public void PartyPlayersTakeTurnsAndEachRoundGivesItsTrophies()
	{
		UnityEngine.Random.InitState(7);
		MenuGameModePartyMode menu = Party(3);
		Assert.True(menu.buttonNext.interactable);
		// The first enabled player gets NEXT, the other enabled ones SELECT, and the disabled
		// fourth an empty label.
		Assert.Equal(new[] { "NEXT", "SELECT", "SELECT", "" }, menu.players.Select(p => p.labelNext.text));
		PartyPlayer first = menu.players[0].player;
		menu.OnStartClicked();
		Assert.Equal((1, 10, first), (Profile.selectedTeam1.no, Profile.selectedTeam2.no, Profile.partyPlayer));
		// Starting a game records round 1 for the player and index 0 as the last player to play.
		Assert.Equal((1, 0), (first.lastRoundPlayed, Plist.getInt("PartyMode_LastPlayedPlayer", -1)));

		// The game starts; the player leaves it from the pause menu, which counts as losing by 5.
		Frames(1);
		pauseMenu.OnBackToMenuClicked();
		Frames(2);
		menu = partyMenu;
		// Leaving from the pause menu is recorded as a 0:5 defeat, and the turn moves on to player
		// 1.
		Assert.Equal((0, 5, 5), (first.goalsSelfRound, first.goalsOtherRound, first.goalsOtherTotal));
		Assert.Equal(menu.players[1], menu.activePlayer);
		Assert.Equal("WAITING", menu.players[0].labelNext.text);
		menu.SimulateWin();
		Assert.Equal(menu.players[2], menu.activePlayer);
		menu.SimulateWin();

		Assert.Equal("Round 2", menu.labelGamesPlayed.text);
		Assert.Equal(menu.players[0], menu.activePlayer);
		// After all three have played, round 2 begins: player 0 has one lost round and the loser
		// trophy, and the single round winner ranks first.
		Assert.Equal((0, 1), (first.wonRounds, first.lostRounds));
		Assert.True(menu.players[0].imageTrophyLoser.gameObject.activeSelf);
		PartyModePlayer winner = menu.players.Single(p => p.player.wonRounds == 1);
		Assert.Equal(1, Profile.ComputeRankingRound(winner.player));
		Assert.True(winner.imageWinnerRound.gameObject.activeSelf);
		menu.SimulateWin();
		// The first game of the new round clears the next player's round goals before their turn.
		Assert.Equal((0, 0), (menu.players[1].player.goalsSelfRound, menu.players[1].player.goalsOtherRound));
		Assert.Equal(menu.players[1], menu.activePlayer);

		// Round 2 ends and the app restarts before round 3 starts, which still clears the round goals.
		menu.SimulateWin();
		menu.SimulateWin();
		Assert.Equal("Round 3", menu.labelGamesPlayed.text);
		Application.Quit();
		Frames(1);
		StandIn.Reset();
		// After the restart, the menu is built again from the saved plist.
		menu = Party(3);
		menu.SimulateWin();
		Assert.All(menu.players.Take(2), p => Assert.Equal((0, 0), (p.player.goalsSelfRound, p.player.goalsOtherRound)));
	}

	[Fact]
	public void PartyTurnPassesRanksShowAndResetNeedsItsConfirmation()
	{
		MenuGameModePartyMode menu = Party(3);
		// Switching player 0 off moves the turn to player 1.
		menu.OnPlayerStateChanged(0);
		Assert.Equal(menu.players[1], menu.activePlayer);
		menu.OnPlayerStateChanged(2);
		// With only player 1 left enabled, Next is turned off.
		Assert.False(menu.buttonNext.interactable);
		menu.OnPlayerStateChanged(0);
		menu.OnPlayerStateChanged(3);
		menu.OnPlayerStateChanged(2);
		menu.OnPlayerNextClicked(3);
		Assert.Equal(menu.players[3], menu.activePlayer);

		int[,] goals = { { 3, 1 }, { 1, 1 }, { 2, 2 }, { 2, 2 } };
		foreach (PartyModePlayer p in menu.players)
		{
			p.player.goalsSelfTotal = goals[p.index, 0];
			p.player.goalsOtherTotal = goals[p.index, 1];
			p.player.lastRoundPlayed = 1;
		}
		menu.OnPlayerNextClicked(0);
		// Ranking is by goal difference and then by goals scored: player 0 has +2, and players 2
		// and 3 (2:2) share 2nd ahead of player 1 (1:1).
		Assert.Equal(new[] { "1st", "4th", "2nd", "2nd" }, menu.players.Select(p => p.labelRank.text));

		menu.OnResetClicked();
		var dialog = (Dialog)GameEngineMenuManager.globalMenuManager().CurrentMenu;
		// The left button closes the dialog without resetting, so the totals stay.
		dialog.OnLeftButtonClicked();
		Assert.Equal(3, menu.players[0].player.goalsSelfTotal);
		menu.OnResetClicked();
		((Dialog)GameEngineMenuManager.globalMenuManager().CurrentMenu).OnRightButtonClicked();
		Frames(1);
		// A destroyed Unity object compares as false, so this checks that confirming closed the
		// first dialog too.
		Assert.False(dialog);
		// Confirming clears every player's totals and rounds, enables all four, drops the current
		// round key and gives the turn back to player 0.
		Assert.All(menu.players, p => Assert.Equal((0, 0, true), (p.player.goalsSelfTotal, p.player.lastRoundPlayed, p.player.isEnabled)));
		Assert.False(Plist.ContainsKey("PartyMode_CurrentRound"));
		Assert.Equal(menu.players[0], menu.activePlayer);
	}

	[Fact]
	public void PartyNextIsOffWithoutAValidMatchUp()
	{
		TeamDefinition right = Profile.GetTeamByUniqueId(10);
		// Team 10 on the right side needs one video in the quick game.
		right.requiredVideosToUnlockWhenFree.defaultValue = 1;
		right.videoLockedForQuickGame.defaultValue = true;
		MenuGameModePartyMode menu = Party(2);
		Assert.True(menu.panelInfo.activeSelf);
		menu.OnStartClicked();
		menu.OnPlayerNextClicked(0);
		// While the right team is video-locked, Next stays off and the configure button reads
		// CONFIGURE.
		Assert.False(menu.buttonNext.interactable);
		Assert.Equal("CONFIGURE", menu.buttonConfigureLabel.text);
		right.IncWatchedVideos();
		menu.OnPlayerNextClicked(0);
		Assert.True(menu.buttonNext.interactable);
		Plist.setInt("PartyMode_RightTeam", 99);
		// Moving the right team to 99 turns Next off again.
		menu.OnPlayerNextClicked(0);
		Assert.False(menu.buttonNext.interactable);
	}
}
