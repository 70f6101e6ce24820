/*
 * Keeps season, game-mode and per-team progress as integer and string entries in the engine's
 * plist storage, with each key built by joining season or mode names, team names and a StorageKey
 * name with dots. A season has a round-robin phase counted by SeasonRound, and optionally a KO
 * phase held in a 7×4 grid of cells stored under "<season>.KO.x.y". simuRound runs after each of
 * the user's matches: it records that result, simulates every other pairing through
 * updateMatchStats or simuKO, and advances the round counter. When a phase ends, it ranks the
 * teams, seeds the KO grid and records the finishing rank, progress and trophies. getOpponent,
 * sortSeason and GetSeasonResult read the same stored values, so the round counter and grid state
 * they see depend on what simuRound last wrote.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;


using Engine;
using Engine.Data;
using Engine.Online;
using Engine.Utility;
using Engine.Events;
using Engine.Management;


/// <summary>
/// Holds no season state in fields; every value lives in GameEngineStorage. Changes reach
/// persistent storage when GameEngineStorage.Instance.Save() runs, which most mutating public
/// methods call at the end, though ResetSeason does not.
/// </summary>
[Prefab]
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    /// <summary>
    /// Builds season.roundTable for every season definition. getOpponentRR and getOpponentRR_EM
    /// index that table, so this must run before any opponent lookup.
    /// </summary>
    public void Awake()
    {
        // pre-calc season stuff
        foreach (SeasonDefinition season in GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions)
        {
            season.BuildRoundTable();
        }
    }

    #region variable storage

    /// <summary>
    /// ToString turns each member's name into the last segment of a storage key, so renaming a
    /// member makes existing saves unreadable under it; the numeric values are never part of a key.
    /// </summary>
    public enum StorageKey
    {
        GameModeFingerShownNew = 0,
        GamesWon,
        LeaderboardWorldRankings,

        /// <summary>
        /// Trophy1..3 hold a team's best three trophies, best first; the three count keys tally
        /// trophies per season or game mode.
        /// </summary>
        Trophy1, Trophy2, Trophy3, TrophyGoldCount, TrophySilverCount, TrophyBronzeCount,

        /// <summary>
        /// Per-team standings for one season, plus season-wide flags and counters such as the round
        /// number and the finishing rank.
        /// </summary>
        SeasonTeam, SeasonRound, SeasonPoints, SeasonGames, SeasonLost, SeasonWon, SeasonDraw,
        SeasonRankCurrent, SeasonRankPast, SeasonLastFinishingRank, SeasonLastFinishingKORound, SeasonQualifiedKO,
        ProgressCompleted,
    }

    /// <summary>
    /// Global value with no prefix; a missing entry reads as 0.
    /// </summary>
    public int loadValue(StorageKey storageKey)
    {
        string key = storageKey.ToString();
        return GameEngineStorage.Instance.plist.getInt(key, 0);
    }
    public int saveValue(StorageKey storageKey, int value)
    {
        string key = storageKey.ToString();
        return GameEngineStorage.Instance.plist.setInt(key, value);
    }

    /// <summary>
    /// Key is "&lt;season name&gt;.&lt;StorageKey&gt;". SeasonRound defaults to 1, so a season that
    /// was never played starts at round one; every other key defaults to 0.
    /// </summary>
    public int loadSeasonValue(SeasonDefinition season, StorageKey storageKey)
    {
        string key = season.name + "." + storageKey.ToString();
        int def = (storageKey == StorageKey.SeasonRound) ? 1 : 0;
        return GameEngineStorage.Instance.plist.getInt(key, def);
    }
    public void saveSeasonValue(SeasonDefinition season, StorageKey storageKey, int value)
    {
        string key = season.name + "." + storageKey.ToString();
        GameEngineStorage.Instance.plist.setInt(key, value);
    }

    /// <summary>
    /// Key is "&lt;season&gt;.&lt;team&gt;.&lt;StorageKey&gt;". Two teams with the same name in one
    /// season would therefore share all their counters.
    /// </summary>
    public int loadSeasonTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey storageKey)
    {
        string key = season.name + "." + team.name + "." + storageKey.ToString();
        return GameEngineStorage.Instance.plist.getInt(key, 0);
    }
    public void saveSeasonTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey storageKey, int value)
    {
        string key = season.name + "." + team.name + "." + storageKey.ToString();
        GameEngineStorage.Instance.plist.setInt(key, value);
    }

    /// <summary>
    /// Game-mode keys use the mode's gameSettingsStorageKeyPrefix rather than its name.
    /// </summary>
    public int loadGamemodeValue(GameModeDefinition gameMode, StorageKey storageKey)
    {
        string key = gameMode.gameSettingsStorageKeyPrefix + "." + storageKey.ToString();
        return GameEngineStorage.Instance.plist.getInt(key, 0);
    }
    public int saveGamemodeValue(GameModeDefinition gameMode, StorageKey storageKey, int value)
    {
        string key = gameMode.gameSettingsStorageKeyPrefix + "." + storageKey.ToString();
        return GameEngineStorage.Instance.plist.setInt(key, value);
    }

    public int loadGamemodeTeamValue(GameModeDefinition gameMode, TeamDefinition team, StorageKey storageKey)
    {
        string key = gameMode.gameSettingsStorageKeyPrefix + "." + team.name + "." + storageKey.ToString();
        return GameEngineStorage.Instance.plist.getInt(key, 0);
    }
    public int saveGamemodeTeamValue(GameModeDefinition gameMode, TeamDefinition team, StorageKey storageKey, int value)
    {
        string key = gameMode.gameSettingsStorageKeyPrefix + "." + team.name + "." + storageKey.ToString();
        return GameEngineStorage.Instance.plist.setInt(key, value);
    }


    /// <summary>
    /// One KO cell: x is the column (round position in the bracket) and y the row inside it. Teams
    /// are stored by their no field, with 0 for an empty slot; Find returns null when no team in
    /// season.teams has the stored number, which is how callers detect empty slots.
    /// </summary>
    public void loadSeasonKO(SeasonDefinition season, int x, int y, ref TeamDefinition team1, ref TeamDefinition team2, ref int wins1, ref int wins2)
    {
        string key = season.name + ".KO." + x + "." + y;
        int team1no = GameEngineStorage.Instance.plist.getInt(key + ".team1", 0);
        int team2no = GameEngineStorage.Instance.plist.getInt(key + ".team2", 0);
        team1 = season.teams.Find((i) => { return i.no == team1no; });
        team2 = season.teams.Find((i) => { return i.no == team2no; });
        wins1 = GameEngineStorage.Instance.plist.getInt(key + ".wins1", 0);
        wins2 = GameEngineStorage.Instance.plist.getInt(key + ".wins2", 0);
    }
    /// <summary>
    /// Score history for one cell as a display string; an empty string means no game has been
    /// played in that cell.
    /// </summary>
    public string loadSeasonKOscores(SeasonDefinition season, int x, int y)
    {
        string key = season.name + ".KO." + x + "." + y;
        return GameEngineStorage.Instance.plist.getString(key + ".scores", string.Empty);
    }
    void saveSeasonKO(SeasonDefinition season, int x, int y, TeamDefinition team1, TeamDefinition team2, int wins1, int wins2)
    {
        string key = season.name + ".KO." + x + "." + y;
        // Null teams are written as 0 so that loadSeasonKO reads them back as null.
        int team1no = (team1 != null) ? team1.no : 0;
        int team2no = (team2 != null) ? team2.no : 0;
        GameEngineStorage.Instance.plist.setInt(key + ".team1", team1no);
        GameEngineStorage.Instance.plist.setInt(key + ".team2", team2no);
        GameEngineStorage.Instance.plist.setInt(key + ".wins1", wins1);
        GameEngineStorage.Instance.plist.setInt(key + ".wins2", wins2);
    }
    void saveSeasonKOscores(SeasonDefinition season, int x, int y, string scores)
    {
        string key = season.name + ".KO." + x + "." + y;
        GameEngineStorage.Instance.plist.setString(key + ".scores", scores);
    }


    #endregion

    /// <summary>
    /// Each call adds one to GamesWon and unlocks the first-win achievement on the first call only.
    /// The leaderboard score is cumulative: it loads the stored total, adds this match's value and
    /// submits the new total.
    /// </summary>
    public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int goalDifference, int level)
    {
        int gamesWon = SeasonManager.Instance.loadValue(StorageKey.GamesWon) + 1;
        SeasonManager.Instance.saveValue(StorageKey.GamesWon, gamesWon);
        if (gamesWon == 1)
        {
            GameEngineGameCenter.Instance.UnlockAchievement(Defs.achievementFirstWin);
        }

        // calc world ranking leaderboard score
        int leaderboardScore = SeasonManager.Instance.loadValue(StorageKey.LeaderboardWorldRankings);
        // Team strength is offense + defense + goal, so beating a stronger team2 adds more.
        // Example: rank1 = 150, rank2 = 180, goalDifference 2, level 1 gives (200 + 30 + 20) * 2 =
        // 500 added to the total.
        int rank1 = (team1.offense + team1.defense + team1.goal);
        int rank2 = (team2.offense + team2.defense + team2.goal);
        int addValue = 200 + (rank2 - rank1);
        addValue += goalDifference * 10;
        addValue *= (level + 1);
        leaderboardScore += addValue;
        SeasonManager.Instance.saveValue(StorageKey.LeaderboardWorldRankings, leaderboardScore);
        // Saved before submission, so the total is kept even when leaderboards are not supported.
        GameEngineStorage.Instance.Save();

        // submit combined value
        if (GameEngine.buildConfiguration.leaderboardsSupported)
        {
            // The same score goes to a different leaderboard id on the Amazon platform.
            if (GameEngineDevice.Instance.platform == GameEngineDevice.Platform.Amazon)
            {
                GameEngineGameCenter.Instance.SubmitScore(leaderboardScore, Defs.leaderboardWorldRankingsAmazon);
            }
            else
            {
                GameEngineGameCenter.Instance.SubmitScore(leaderboardScore, Defs.leaderboardWorldRankings);
            }
        }
    }

    /// <summary>
    /// Inserts a trophy into a best-first list of three slots, where 0 means empty, shifting lower
    /// entries down. Example: slots 3,1,0 and a new 2 fails the first test (3 is not below 2),
    /// passes the second (1 &lt; 2), and gives 3,2,1. Equal values fill the next empty slot: 3,0,0
    /// plus 3 gives 3,3,0.
    /// </summary>
    void calcTrophies(int trophy, ref int trophy1, ref int trophy2, ref int trophy3)
    {
        if ((trophy1 == 0) || (trophy1 < trophy))
        {
            trophy3 = trophy2;
            trophy2 = trophy1;
            trophy1 = trophy;
        }
        else
            if ((trophy2 == 0) || (trophy2 < trophy))
            {
                trophy3 = trophy2;
                trophy2 = trophy;
            }
            else
                if ((trophy3 == 0) || (trophy3 < trophy))
                {
                    trophy3 = trophy;
                }
    }

    /// <summary>
    /// The values rise with quality, which calcTrophies relies on when it compares with &lt;; they
    /// are stored as plain ints.
    /// </summary>
    public enum Trophy
    {
        None = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
    }

    /// <summary>
    /// Updates the team's best-three list for this season and raises the season-wide count for the
    /// trophy's colour. Trophy.None changes only the slots and no counter.
    /// </summary>
    void saveTrophy(SeasonDefinition season, TeamDefinition team, Trophy trophyParam)
    {
        int trophy = (int)trophyParam;
        int trophy1 = loadSeasonTeamValue(season, team, StorageKey.Trophy1);
        int trophy2 = loadSeasonTeamValue(season, team, StorageKey.Trophy2);
        int trophy3 = loadSeasonTeamValue(season, team, StorageKey.Trophy3);
        calcTrophies(trophy, ref trophy1, ref trophy2, ref trophy3);
        saveSeasonTeamValue(season, team, StorageKey.Trophy1, trophy1);
        saveSeasonTeamValue(season, team, StorageKey.Trophy2, trophy2);
        saveSeasonTeamValue(season, team, StorageKey.Trophy3, trophy3);

        if (trophyParam == Trophy.Gold)
        {
            saveSeasonValue(season, StorageKey.TrophyGoldCount, loadSeasonValue(season, StorageKey.TrophyGoldCount) + 1);
        }
        else if (trophyParam == Trophy.Silver)
        {
            saveSeasonValue(season, StorageKey.TrophySilverCount, loadSeasonValue(season, StorageKey.TrophySilverCount) + 1);
        }
        else if (trophyParam == Trophy.Bronze)
        {
            saveSeasonValue(season, StorageKey.TrophyBronzeCount, loadSeasonValue(season, StorageKey.TrophyBronzeCount) + 1);
        }

        GameEngineStorage.Instance.Save();
    }

    public void getTrophies(SeasonDefinition season, TeamDefinition team, ref Trophy trophy1, ref Trophy trophy2, ref Trophy trophy3)
    {
        // Stored ints are cast straight back to Trophy, so 0 (an empty slot) reads as Trophy.None.
        trophy1 = (Trophy)loadSeasonTeamValue(season, team, StorageKey.Trophy1);
        trophy2 = (Trophy)loadSeasonTeamValue(season, team, StorageKey.Trophy2);
        trophy3 = (Trophy)loadSeasonTeamValue(season, team, StorageKey.Trophy3);
    }

    public void getTrophiesCount(SeasonDefinition season, ref int gold, ref int silver, ref int bronze)
    {
        gold = loadSeasonValue(season, StorageKey.TrophyGoldCount);
        silver = loadSeasonValue(season, StorageKey.TrophySilverCount);
        bronze = loadSeasonValue(season, StorageKey.TrophyBronzeCount);
    }

    public int getSeasonLastFinishingRank(SeasonDefinition season)
    {
        return loadSeasonValue(season, StorageKey.SeasonLastFinishingRank);
    }

    public int getSeasonLastFinishingKORound(SeasonDefinition season)
    {
        return loadSeasonValue(season, StorageKey.SeasonLastFinishingKORound);
    }


    /// <summary>
    /// Same logic as the season overload, but keyed by the game mode's storage prefix.
    /// </summary>
    public void saveTrophy(GameModeDefinition gameModeDefinition, TeamDefinition team, Trophy trophyParam)
    {
        int trophy = (int)trophyParam;
        int trophy1 = loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy1);
        int trophy2 = loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy2);
        int trophy3 = loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy3);
        calcTrophies(trophy, ref trophy1, ref trophy2, ref trophy3);
        saveGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy1, trophy1);
        saveGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy2, trophy2);
        saveGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy3, trophy3);

        if (trophyParam == Trophy.Gold)
        {
            saveGamemodeValue(gameModeDefinition, StorageKey.TrophyGoldCount, loadGamemodeValue(gameModeDefinition, StorageKey.TrophyGoldCount) + 1);
        }
        else if (trophyParam == Trophy.Silver)
        {
            saveGamemodeValue(gameModeDefinition, StorageKey.TrophySilverCount, loadGamemodeValue(gameModeDefinition, StorageKey.TrophySilverCount) + 1);
        }
        else if (trophyParam == Trophy.Bronze)
        {
            saveGamemodeValue(gameModeDefinition, StorageKey.TrophyBronzeCount, loadGamemodeValue(gameModeDefinition, StorageKey.TrophyBronzeCount) + 1);
        }

        GameEngineStorage.Instance.Save();
    }

    /// <summary>
    /// Sets the completion flag that submitGameProgress counts; it is written again on every
    /// finish, so repeated finishes do not raise progress.
    /// </summary>
    public void saveProgress(SeasonDefinition season)
    {
        saveSeasonValue(season, StorageKey.ProgressCompleted, 1);
        GameEngineStorage.Instance.Save();
    }
    public void saveProgress(GameModeDefinition gameMode)
    {
        saveGamemodeValue(gameMode, StorageKey.ProgressCompleted, 1);
        GameEngineStorage.Instance.Save();
    }
    /// <summary>
    /// Progress is 4 per completed game mode and 7 per completed season, clamped to 100. Example:
    /// all four modes (16) plus twelve seasons (84) reach exactly 100.
    /// </summary>
    public void submitGameProgress()
    {
        PlayerProfile player = PlayerProfile.Instance;
        float progress = 0;

        float gameModeNorm = 4;
        string[] gameModes = { "Tutorial", "QuickGame", "Shootout", "Skillgame" };
        foreach (string gameModeName in gameModes)
        {
            // Each mode is located as the first definition whose name contains the listed string.
            if (loadGamemodeValue(player.gameModeDefinitions.Find((x) => { return x.name.Contains(gameModeName); }),
                StorageKey.ProgressCompleted) > 0)
            {
                progress += gameModeNorm;
            }
        }

        float seasonNorm = 7;
        foreach (SeasonDefinition season in player.seasonDefinitions)
        {
            if (loadSeasonValue(season, StorageKey.ProgressCompleted) > 0)
            {
                progress += seasonNorm;
            }
        }

        // The clamp keeps the value within 0–100 however many seasons exist.
        progress = Mathf.Clamp(progress, 0, 100);

        Debug.Log("### GameProgress: " + progress);

        GameEngineGameCenter.Instance.SetGameProgress(progress);
    }

    public void getTrophies(GameModeDefinition gameModeDefinition, TeamDefinition team, ref Trophy trophy1, ref Trophy trophy2, ref Trophy trophy3)
    {
        trophy1 = (Trophy)loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy1);
        trophy2 = (Trophy)loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy2);
        trophy3 = (Trophy)loadGamemodeTeamValue(gameModeDefinition, team, StorageKey.Trophy3);
    }

    public void getTrophiesCount(GameModeDefinition gameModeDefinition, ref int gold, ref int silver, ref int bronze)
    {
        gold = loadGamemodeValue(gameModeDefinition, StorageKey.TrophyGoldCount);
        silver = loadGamemodeValue(gameModeDefinition, StorageKey.TrophySilverCount);
        bronze = loadGamemodeValue(gameModeDefinition, StorageKey.TrophyBronzeCount);
    }

    public bool hasSeasonGotRoundRobin(SeasonDefinition season)
    {
        return season.rounds > 0;
    }

    public bool hasSeasonGotKOphase(SeasonDefinition season)
    {
        return season.KoTeams > 0;
    }

    /// <summary>
    /// A season with no round-robin counts as qualified. Otherwise it reads the SeasonQualifiedKO
    /// flag, which simuRound sets when the round-robin ends and ResetSeason clears.
    /// </summary>
    public bool qualifiedForKOphase(SeasonDefinition season)
    {
        if (hasSeasonGotRoundRobin(season) && (loadSeasonValue(season, StorageKey.SeasonQualifiedKO) == 0))
        {
            return false;
        }

        return true;
    }

    public bool isRoundRobinFinished(SeasonDefinition season)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);
        // The counter goes past season.rounds once the last round is played. Example: with 6
        // rounds, the phase is finished when SeasonRound reaches 7.
        return round > season.rounds;
    }

    public bool isKOFinished(SeasonDefinition season)
    {
        // A season without KO, or one the user did not qualify for, counts as KO-finished so that
        // isSeasonFinished depends only on the round-robin.
        if (season.KoTeams == 0)
            return true;
        if (!qualifiedForKOphase(season))
            return true;

        TeamDefinition team1 = null, team2 = null;
        int wins1 = 0, wins2 = 0;
        // Cell (3,0) is the final, which nextKORound fills from the two semifinal cells.
        loadSeasonKO(season, 3, 0, ref team1, ref team2, ref wins1, ref wins2);
        // Wins needed to take a series: best of 1 needs 1, best of 3 needs 2, best of 5 needs 3.
        int wins = (season.KoBestof / 2) + 1;
        return ((wins1 == wins) || (wins2 == wins));
    }

    public bool isSeasonFinished(SeasonDefinition season)
    {
        return isRoundRobinFinished(season) && isKOFinished(season);
    }


    /// <summary>
    /// Called once per user match, with won given from the user's side (Team1 means team1, the
    /// user, won). It either records a KO game or plays a full round-robin round, and then handles
    /// the end of a phase. The order of steps matters because each step reloads SeasonRound after
    /// the previous one has advanced it.
    /// </summary>
    public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);

        // A stored 0 is corrected to 1 so that roundTable[round - 1] stays in range.
        if (round == 0)
        {
            round = 1;
            saveSeasonValue(season, StorageKey.SeasonRound, round);
        }

        // With the round-robin done and no KO phase there is nothing left to record.
        if ((round > season.rounds) && (season.KoTeams == 0))
        {
            GameEngineStorage.Instance.Save();
            return;
        }

        // isKOPhase can itself seed the KO grid for seasons that have no round-robin.
        if (isKOPhase(season, team1))  // ko phase
        {
            // The counter keeps rising during KO, which keeps round > rounds and therefore keeps
            // isKOPhase true.
            saveSeasonValue(season, StorageKey.SeasonRound, round + 1);

            simuKO(season, team1, team2, won, false, score1, score2);

            // KO Phase finished?  finish season  and save progress & trophies
            if (isKOFinished(season))
            {
                int rank = 0;
                // getBestKORound returns the number of cells the team appeared in and sets rank to
                // 1, 2, 3 or 999 (no podium).
                int finishingKORound = getBestKORound(season, team1, ref rank);
                saveSeasonValue(season, StorageKey.SeasonLastFinishingKORound, finishingKORound);
                saveSeasonValue(season, StorageKey.SeasonLastFinishingRank, rank);
                saveProgress(season);
                if (rank == 1)
                {
                    saveTrophy(season, team1, Trophy.Gold);
                }
                else if (rank == 2)
                {
                    saveTrophy(season, team1, Trophy.Silver);
                }
                else if (rank == 3)
                {
                    saveTrophy(season, team1, Trophy.Bronze);
                }
            }

            GameEngineStorage.Instance.Save();
            return;
        }

        if (!season.isEM)
            simuRR(season, team1, won);
        else
            simuRR_EM(season, team1, won);

        // Reloaded because simuRR and simuRR_EM have just advanced SeasonRound.
        round = loadSeasonValue(season, StorageKey.SeasonRound);

        if (round <= season.rounds)
        {
            bool dummy = true;
            // A null opponent means the user has a bye in the new round. The recursive call plays
            // that round at once with no user result, so the user never waits on a bye.
            TeamDefinition opponent = getOpponent(season, team1, ref dummy);
            if (opponent == null) // simu dummy team
            {
                simuRound(season, team1, team2, Game.Team.NotSet, 0, 0);
                return;
            }
        }

        // Reloaded again because the recursive bye call may have advanced the round.
        round = loadSeasonValue(season, StorageKey.SeasonRound);

        // Exactly rounds + 1 matches only once, because the KO branch below moves the counter one
        // further.
        if (round == season.rounds + 1)     // round-robin phase finished ?
        {
            List<TeamDefinition> teamsSorted;
            if (!season.isEM)
            {
                teamsSorted = sortSeason(season, team1);
            }
            else
            {
                int myGroup = -1;
                // sortSeasonEM refreshes ranks in every group and finds the user's group; the list
                // is then replaced by that group alone, so the saved rank is a position inside the
                // group.
                teamsSorted = sortSeasonEM(season, team1, ref myGroup);
                teamsSorted = sortGroupEM(season, team1, myGroup);
            }
            // rank counts the teams ahead of team1, starting at 1, so it equals team1's 1-based
            // table position.
            int rank = 1;
            foreach (TeamDefinition t in teamsSorted)
            {
                if (t == team1)
                {
                    break;          // user's team
                }
                ++rank;             // or: dont even look past user's rank
            }
            saveSeasonValue(season, StorageKey.SeasonLastFinishingRank, rank);

            if (season.KoTeams > 0)     // ko-phase ?
            {
                if (!season.isEM)
                    initKO(season, team1);
                else
                    initKO_EM(season, team1);

                // Qualification is decided by whether the user's team appears anywhere in the
                // freshly seeded 7×4 grid.
                bool teamMatch = false;
                TeamDefinition t1 = null, t2 = null;
                int wins1 = 0, wins2 = 0;
                for (int y = 0; y < 4; y++)
                {
                    for (int x = 0; x < 7; x++)
                    {
                        loadSeasonKO(season, x, y, ref t1, ref t2, ref wins1, ref wins2);
                        if ((team1 == t1) || (team1 == t2)) teamMatch = true;
                    }
                }
                saveSeasonValue(season, StorageKey.SeasonQualifiedKO, teamMatch ? 1 : 0);
                // The counter moves past rounds + 1 so that this end-of-phase block does not run
                // again.
                saveSeasonValue(season, StorageKey.SeasonRound, round + 1);
                if (!teamMatch)
                {
                    // userKO = true makes simuKO play the whole bracket to the final without the
                    // user.
                    simuKO(season, team1, team2, Game.Team.NotSet, true, 0, 0);    // simu everything if user's team didnt qualify
                }
            }
            else
            {
                // round-robin only ... save season progress
                saveProgress(season);
                // Round-robin-only seasons award trophies by table position: 1 Gold, 2 Silver, 3
                // Bronze.
                if (rank == 1)
                {
                    saveTrophy(season, team1, Trophy.Gold);
                }
                else if (rank == 2)
                {
                    saveTrophy(season, team1, Trophy.Silver);
                }
                else if (rank == 3)
                {
                    saveTrophy(season, team1, Trophy.Bronze);
                }
            }
        }

        GameEngineStorage.Instance.Save();
    }

    /// <summary>
    /// Picks the KO, plain round-robin or grouped lookup. Because isKOPhase may seed the KO grid,
    /// this query can write storage.
    /// </summary>
    public TeamDefinition getOpponent(SeasonDefinition season, TeamDefinition forTeam, ref bool home)
    {
        if (isKOPhase(season, forTeam))
            return getOpponentKO(season, forTeam, ref home);
        else if (!season.isEM)
            return getOpponentRR(season, forTeam, ref home);
        else
            return getOpponentRR_EM(season, forTeam, ref home);
    }

    /// <summary>
    /// teamNo is the team's index in season.teams, not its no field, and it stays 0 if the team is
    /// not found. The table has one row per round; -1 marks a bye.
    /// </summary>
    TeamDefinition getOpponentRR(SeasonDefinition season, TeamDefinition forTeam, ref bool home)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);
        int teamNo = 0;

        // find teamNo of forTeam
        for (int i = 0; i < season.teams.Count; i++)
        {
            if (season.teams[i] == forTeam)
            {
                teamNo = i;
                break;
            }
        }

        // team count
        int teamCount = season.teams.Count;
        // An odd team count gets a phantom slot, whose pairings come back as -1 (a bye).
        if ((teamCount & 1) == 1) teamCount++;  // odd count -> add 1 for dummy team

        // round within one round robin set
        int roundWithinSet = round;
        // Later sets repeat the table. Example: 6 teams give 5 rounds per set, so round 7 maps to
        // 7 - 5 = 2, row 1.
        while (roundWithinSet > (teamCount - 1))
        {
            roundWithinSet -= teamCount - 1;
        }

        int foundTeamNo = season.roundTable[roundWithinSet - 1, teamNo];
        if (foundTeamNo != -1)
        {
            // Home alternates with the round: even rounds are home games, odd rounds away.
            home = (round & 1) == 0;
            return season.teams[foundTeamNo];
        }
        else
        {
            return null; // dummy team
        }
    }

    /// <summary>
    /// Groups hold four teams, and teamNo is the team's position inside its group. The round is
    /// used directly as the table row, with none of the wrapping that getOpponentRR does.
    /// </summary>
    TeamDefinition getOpponentRR_EM(SeasonDefinition season, TeamDefinition forTeam, ref bool home)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);       
        int groupNo = 0, teamNo = 0;

        // find groupNo & teamNo of forTeam
        for (int i = 0; i < season.groupPhase.groups; i++)
        {
            for (int t = 0; t < 4; t++)
            {
                if (season.GetGroupPhaseTeam(i, t) == forTeam)
                {
                    groupNo = i;
                    teamNo = t;
                    break;
                }

            }
        }

        int roundWithinSet = round;

        // The table row gives a position within the same group, which is turned back into a team
        // through GetGroupPhaseTeam.
        int foundTeamNo = season.roundTable[roundWithinSet - 1, teamNo];
        if (foundTeamNo != -1)
        {
            home = (round & 1) == 0;
            return season.GetGroupPhaseTeam(groupNo, foundTeamNo);
        }
        else
        {
            return null; // dummy team
        }
    }

    /// <summary>
    /// Scans the cells round by round; a later match overwrites an earlier one, so the team's most
    /// advanced pairing is returned. Home means being the first team in the cell. The result is
    /// null if the team is in no cell.
    /// </summary>
    TeamDefinition getOpponentKO(SeasonDefinition season, TeamDefinition forTeam, ref bool home)
    {
        TeamDefinition opponent = null;

        TeamDefinition t1 = null, t2 = null;
        int wins1 = 0, wins2 = 0;
        // Column order runs from outermost to innermost: 0 and 6 (last 16, four rows each), 1 and
        // 5 (quarterfinals, two rows), 2 and 4 (semifinals), and 3 (final). Eight-team seasons
        // start at index 2 and skip columns 0 and 6.
        int[] xValues = { 0, 6, 1, 5, 2, 4, 3 };
        int[] yMax = { 4, 4, 2, 2, 1, 1, 1 };
        int firstIndex = season.KoTeams == 16 ? 0 : 2;
        for (int i = firstIndex; i < 7; i++)
        {
            int x = xValues[i];
            for (int y = 0; y < yMax[i]; y++)
            {
                loadSeasonKO(season, x, y, ref t1, ref t2, ref wins1, ref wins2);
                if (t1 == forTeam)
                {
                    opponent = t2;
                    home = true;
                }
                else if (t2 == forTeam)
                {
                    opponent = t1;
                    home = false;
                }
            }
        }

        return opponent;
    }

    /// <summary>
    /// Loads each team's stored stats into the shared TeamDefinition fields, which other code reads
    /// after this call. It then sorts by points, highest first.
    /// </summary>
    public List<TeamDefinition> sortSeason(SeasonDefinition season, TeamDefinition selectedTeam1)
    {
        foreach (TeamDefinition team in season.teams)
        {
            team.points = loadSeasonTeamValue(season, team, StorageKey.SeasonPoints);
            team.games = loadSeasonTeamValue(season, team, StorageKey.SeasonGames);
            team.won = loadSeasonTeamValue(season, team, StorageKey.SeasonWon);
            team.lost = loadSeasonTeamValue(season, team, StorageKey.SeasonLost);
            team.draws = loadSeasonTeamValue(season, team, StorageKey.SeasonDraw);
        }

        List<TeamDefinition> teamsSorted = new List<TeamDefinition>(season.teams);
        // The sort key is points*10, minus 5 for every team except the selected one, plus ±1 by
        // name. Example: selected A and B both on 9 points give -90 - (-85) ± 1 < 0, so A comes
        // first. One point of difference (10) always outweighs the ±5 and ±1 terms.
        teamsSorted.Sort((x, y) =>
            -(x.points * 10 + (x.no == selectedTeam1.no ? 0 : -5))
            - (-(y.points * 10 + (y.no == selectedTeam1.no ? 0 : -5)))
            + ((string.Compare(x.nameTeam, y.nameTeam) >= 0) ? 1 : -1)
            );

        // rankRelative is past minus current, so a positive value means the team moved up. A
        // missing past rank (0) counts as no movement. updateMatchStats copies the current rank
        // into the past rank before the next sort.
        int rank = 1;
        foreach (TeamDefinition team in teamsSorted)
        {
            int past = loadSeasonTeamValue(season, team, StorageKey.SeasonRankPast);
            if (past == 0)
            {
                past = rank;
            }
            team.rankRelative = past - rank;
            saveSeasonTeamValue(season, team, StorageKey.SeasonRankCurrent, rank++);
        }

        return teamsSorted;
    }

    /// <summary>
    /// Concatenates each group's sorted four teams, so the team at position p of group g ends up at
    /// index g*4 + p, the layout GetGroupRank relies on. myGroup stays -1 if the selected team is
    /// in no group.
    /// </summary>
    public List<TeamDefinition> sortSeasonEM(SeasonDefinition season, TeamDefinition selectedTeam1, ref int myGroup)
    {
        myGroup = -1;
        List<TeamDefinition> results = new List<TeamDefinition>();
        for (int g = 0; g < season.groupPhase.groups; g++)
        {
            List<TeamDefinition> teamsSorted = sortGroupEM(season, selectedTeam1, g);
            foreach (TeamDefinition t in teamsSorted)
            {
                if (t == selectedTeam1)
                {
                    myGroup = g;
                }
            }
            results.AddRange(teamsSorted);
        }

        return results;
    }

    /// <summary>
    /// Ranks one group of four with the same comparator and rank tracking as sortSeason.
    /// </summary>
    List<TeamDefinition> sortGroupEM(SeasonDefinition season, TeamDefinition selectedTeam1, int myGroup)
    {
        List<TeamDefinition> results = new List<TeamDefinition>();
        for (int j = 0; j < 4; j++)
        {
            TeamDefinition team = season.GetGroupPhaseTeam(myGroup, j);
            team.points = loadSeasonTeamValue(season, team, StorageKey.SeasonPoints);
            team.games = loadSeasonTeamValue(season, team, StorageKey.SeasonGames);
            team.won = loadSeasonTeamValue(season, team, StorageKey.SeasonWon);
            team.lost = loadSeasonTeamValue(season, team, StorageKey.SeasonLost);
            team.draws = loadSeasonTeamValue(season, team, StorageKey.SeasonDraw);
            results.Add(team);
        }
        results.Sort((x, y) =>
            -(x.points * 10 + (x.no == selectedTeam1.no ? 0 : -5))
            - (-(y.points * 10 + (y.no == selectedTeam1.no ? 0 : -5)))
            + ((string.Compare(x.nameTeam, y.nameTeam) >= 0) ? 1 : -1)
            );

        int rank = 1;
        foreach (TeamDefinition t in results)
        {
            int past = loadSeasonTeamValue(season, t, StorageKey.SeasonRankPast);
            if (past == 0)
            {
                past = rank;
            }
            t.rankRelative = past - rank;
            saveSeasonTeamValue(season, t, StorageKey.SeasonRankCurrent, rank++);
        }
        return results;
    }

    /// <summary>
    /// For a KO-only season (rounds == 0) whose counter is still at most 1, it sets the counter to
    /// 2 and seeds the grid once; later calls see 2 &gt; 0 and skip this step.
    /// </summary>
    public bool isKOPhase(SeasonDefinition season, TeamDefinition selectedTeam1)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);
        if ((round <= 1) && (season.rounds == 0) && (season.KoTeams > 0))
        {
            round = 2;
            saveSeasonValue(season, StorageKey.SeasonRound, round);
            initKO(season, selectedTeam1);
        }
        return ((round > season.rounds) && (season.KoTeams > 0));
    }

    /// <summary>
    /// Resets the round counter, the flags and every team's standings. Only the final cell is
    /// cleared, which makes isKOFinished read false; initKO clears the rest when the next KO phase
    /// starts. Trophy counts and progress flags are kept.
    /// </summary>
    public void ResetSeason(SeasonDefinition season)
    {
        saveSeasonValue(season, StorageKey.SeasonRound, 1);
        saveSeasonValue(season, StorageKey.SeasonLastFinishingRank, 0);
        saveSeasonValue(season, StorageKey.SeasonLastFinishingKORound, 0);
        saveSeasonValue(season, StorageKey.SeasonQualifiedKO, 0);
        saveSeasonKO(season, 3, 0, null, null, 0, 0);
        foreach (TeamDefinition tr in season.teams)
        {
            saveSeasonTeamValue(season, tr, StorageKey.SeasonPoints, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonGames, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonWon, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonLost, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonDraw, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonRankCurrent, 0);
            saveSeasonTeamValue(season, tr, StorageKey.SeasonRankPast, 0);
        }
    }

    /// <summary>
    /// Plays one round of every pairing. already is indexed by team.no, so team numbers must stay
    /// below 999, and each pair is played once even though both of its teams appear in the loop.
    /// </summary>
    void simuRR(SeasonDefinition season, TeamDefinition selectedTeam1, Game.Team won)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);

        bool[] already = new bool[999];
        for (int i = 0; i < season.teams.Count; i++)
        {
            TeamDefinition team1 = season.teams[i];
            if (!already[team1.no])
            {
                bool home = true;
                TeamDefinition team2 = getOpponent(season, team1, ref home);
                // A bye: the team is left unmarked, and no match is recorded for it.
                if (team2 == null)
                    continue;  // dummy team ... nothing to do
                already[team1.no] = true;
                already[team2.no] = true;

                updateMatchStats(season, selectedTeam1, won, team1, team2);
            }
        }

        saveSeasonValue(season, StorageKey.SeasonRound, round + 1);
    }

    /// <summary>
    /// The grouped variant walks each group's four teams in turn, otherwise the same as simuRR.
    /// </summary>
    void simuRR_EM(SeasonDefinition season, TeamDefinition selectedTeam1, Game.Team won)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);

        bool[] already = new bool[999];
        for (int gEM = 0; gEM < season.groupPhase.groups; gEM++)
        {
            for (int i = 0; i < 4; i++)
            {
                TeamDefinition team1 = season.GetGroupPhaseTeam(gEM, i);
                if (!already[team1.no])
                {
                    bool home = true;
                    TeamDefinition team2 = getOpponent(season, team1, ref home);
                    if (team2 == null)
                        continue;  // dummy team ... nothing to do
                    already[team1.no] = true;
                    already[team2.no] = true;

                    updateMatchStats(season, selectedTeam1, won, team1, team2);
                }
            }
        }

        saveSeasonValue(season, StorageKey.SeasonRound, round + 1);
    }

    /// <summary>
    /// won always refers to the selected team: Team1 means it won, whether it is team1 or team2 in
    /// this pair; NotSet is a draw; any other value is a loss. Pairs without the selected team are
    /// simulated. A win is worth 3 points and a draw 1.
    /// </summary>
    void updateMatchStats(SeasonDefinition season, TeamDefinition selectedTeam1, Game.Team won, TeamDefinition team1, TeamDefinition team2)
    {
        bool team1won = won == Game.Team.Team1;
        int points1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonPoints);
        int points2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonPoints);
        int games1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonGames);
        int games2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonGames);
        int won1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonWon);
        int won2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonWon);
        int lost1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonLost);
        int lost2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonLost);
        int draw1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonDraw);
        int draw2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonDraw);

        games1++;
        games2++;

        // NotSet reaches here from the bye recursion and other calls that carry no user result;
        // for the user's pair it counts as a draw.
        if (((team1 == selectedTeam1) || (team2 == selectedTeam1)) && (won == Game.Team.NotSet))
        {
            points1 += 1;
            points2 += 1;
            draw1 += 1;
            draw2 += 1;
        }
        else
        {
            if (team1 == selectedTeam1)
            {
                if (team1won)
                {
                    points1 += 3;
                    won1++;
                    lost2++;
                }
                else
                {
                    points2 += 3;
                    won2++;
                    lost1++;
                }
            }
            else if (team2 == selectedTeam1)
            {
                if (team1won)
                {
                    points2 += 3;
                    won2++;
                    lost1++;
                }
                else
                {
                    points1 += 3;
                    won1++;
                    lost2++;
                }
            }
            else    // simu result
            {
                // calc both random numbers
                float rand1 = UnityEngine.Random.value * team1.winFactor + team1.winFactor;
                // Each value falls in [winFactor, 2*winFactor]. A lead of more than 15 is needed
                // to win. Example: factors 50 and 30 give ranges [50,100] and [30,60]; 80 against
                // 45 is a team1 win, 60 against 50 a draw.
                float rand2 = UnityEngine.Random.value * team2.winFactor + team2.winFactor;
                if (rand1 - rand2 > 15)
                {
                    points1 += 3;
                    won1++;
                    lost2++;
                }
                else if (rand2 - rand1 > 15)
                {
                    points2 += 3;
                    won2++;
                    lost1++;
                }
                else
                {
                    points1++;
                    points2++;
                    draw1++;
                    draw2++;
                }
            }
        }

        saveSeasonTeamValue(season, team1, StorageKey.SeasonGames, games1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonGames, games2);
        saveSeasonTeamValue(season, team1, StorageKey.SeasonPoints, points1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonPoints, points2);
        saveSeasonTeamValue(season, team1, StorageKey.SeasonWon, won1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonWon, won2);
        saveSeasonTeamValue(season, team1, StorageKey.SeasonLost, lost1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonLost, lost2);
        saveSeasonTeamValue(season, team1, StorageKey.SeasonDraw, draw1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonDraw, draw2);

        // Saving the current rank as the past rank lets the next sortSeason show movement caused
        // by this match.
        int rankCurrent1 = loadSeasonTeamValue(season, team1, StorageKey.SeasonRankCurrent);
        int rankCurrent2 = loadSeasonTeamValue(season, team2, StorageKey.SeasonRankCurrent);
        saveSeasonTeamValue(season, team1, StorageKey.SeasonRankPast, rankCurrent1);
        saveSeasonTeamValue(season, team2, StorageKey.SeasonRankPast, rankCurrent2);
    }

    /// <summary>
    /// Clears all 28 cells and their scores, ranks the table, then seeds the first KO column or
    /// columns from table positions. KoTeams values other than 8 and 16 leave the grid empty.
    /// </summary>
    void initKO(SeasonDefinition season, TeamDefinition team1)
    {
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                saveSeasonKO(season, x, y, null, null, 0, 0);
                saveSeasonKOscores(season, x, y, string.Empty);
            }
        }

        List<TeamDefinition> teamsSorted = sortSeason(season, team1);

        if (season.KoTeams == 8)
        {
            // Eight teams go into the quarterfinal columns: (1,0) 1v8, (5,0) 2v7, (1,1) 4v5, (5,1)
            // 3v6. Seeds 1 and 2 sit in opposite halves and can meet only in the final.
            int[,] seeding = { { 1, 8, 2, 7 }, { 4, 5, 3, 6 } };
            for (int i = 0; i < 2; i++)
            {
                saveSeasonKO(season, 1, i, teamsSorted[seeding[i, 0] - 1], teamsSorted[seeding[i, 1] - 1], 0, 0);
                saveSeasonKO(season, 5, i, teamsSorted[seeding[i, 2] - 1], teamsSorted[seeding[i, 3] - 1], 0, 0);
            }
        }

        else if (season.KoTeams == 16)
        {
            // Sixteen teams go into columns 0 and 6 in the same way, with seeds 1 and 2 kept apart
            // until the final.
            int[,] seeding = { { 1, 16, 2, 15 }, { 8, 9, 7, 10 }, { 4, 13, 3, 14 }, { 5, 12, 6, 11 } };
            for (int i = 0; i < 4; i++)
            {
                saveSeasonKO(season, 0, i, teamsSorted[seeding[i, 0] - 1], teamsSorted[seeding[i, 1] - 1], 0, 0);
                saveSeasonKO(season, 6, i, teamsSorted[seeding[i, 2] - 1], teamsSorted[seeding[i, 3] - 1], 0, 0);
            }
        }

        GameEngineStorage.Instance.Save();
    }

    int getBestKORound(SeasonDefinition season, TeamDefinition team, ref int rank)
    {
        // roundsReached counts the bracket cells the team appeared in, which is how many KO rounds
        // it reached.
        int roundsReached = 0;
        // 999 means no podium place.
        rank = 999;
        TeamDefinition t1 = null, t2 = null;
        int wins1 = 0, wins2 = 0;
        int best = season.KoBestof / 2 + 1;
        // Columns are scanned from 0 upwards. A decided semifinal in column 2 sets 3, and the
        // final in column 3 can then overwrite it with 1 or 2. Column 4 comes after the final, and
        // the rank == 999 check keeps the final's result.
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                loadSeasonKO(season, x, y, ref t1, ref t2, ref wins1, ref wins2);
                if ((t1 == team) || (t2 == team))
                {
                    roundsReached++;

                    if (x == 3)
                    {
                        if ((wins1 == best) || (wins2 == best))
                        {
                            if (((team == t1) && (wins1 > wins2)) || ((team == t2) && (wins2 > wins1)))
                                rank = 1; // won final
                            else if (((team == t1) && (wins1 < wins2)) || ((team == t2) && (wins2 < wins1)))
                                rank = 2; // lost final
                        }
                    }
                    else if ((x == 2) || (x == 4))
                    {
                        if ((wins1 == best) || (wins2 == best))
                        {
                            if (((team == t1) || (team == t2)))
                                if (rank == 999)
                                {
                                    rank = 3; // won semis
                                }
                        }
                    }
                }
            }
        }

        return roundsReached;
    }

    /// <summary>
    /// One call plays one game in every populated, undecided cell. The user's cell takes won and
    /// the given scores, while other cells are random. It flags whether the user has just won its
    /// series (concurrentRound) or been knocked out (userKO), repeats itself to finish the round,
    /// and advances winners when nothing was left to play.
    /// </summary>
    int simuKO(SeasonDefinition season, TeamDefinition selectedTeam1, TeamDefinition selectedTeam2, Game.Team won, bool userKO, int score1, int score2) // returns # of sim battles
    {
        int simCount = 0;
        bool concurrentRound = false;
        int best = season.KoBestof / 2 + 1;

        TeamDefinition t1 = null, t2 = null;
        int wins1 = 0, wins2 = 0;
        int[] xValues = { 0, 6, 1, 5, 2, 4, 3 };
        int[] yMax = { 4, 4, 2, 2, 1, 1, 1 };
        int firstIndex = season.KoTeams == 16 ? 0 : 2;
        for (int i = firstIndex; i < 7; i++)
        {
            int x = xValues[i];
            for (int y = 0; y < yMax[i]; y++)
            {
                loadSeasonKO(season, x, y, ref t1, ref t2, ref wins1, ref wins2);

                if (t1 == null || t2 == null) // dummy battle
                    continue;

                // Cells whose series has already reached the needed wins are skipped, so finished
                // series are never played again.
                if ((wins1 == best) || (wins2 == best)) // this battle is decided already
                    continue;

                int targetScore1;
                int targetScore2;

                if (t1 == selectedTeam1) // home team is user team
                {
                    if (won == Game.Team.Team1)
                        wins1++;
                    else
                        wins2++;
                    // The user is the first team, so the given scores are already in cell order.
                    targetScore1 = score1;
                    targetScore2 = score2;
                }
                else if (t2 == selectedTeam1) // away team is user team
                {
                    if (won == Game.Team.Team1)
                        wins2++;
                    else
                        wins1++;
                    // The scores are swapped so the stored text always reads first team : second
                    // team.
                    targetScore1 = score2;
                    targetScore2 = score1;
                }
                else    // simulate result
                {
                    // Each value is in [0, winFactor); ties go to the second team.
                    float rand1 = UnityEngine.Random.value * t1.winFactor;
                    float rand2 = UnityEngine.Random.value * t2.winFactor;
                    if (rand1 > rand2)
                    {
                        wins1++;
                        // Range(int, int) excludes the upper bound, so the loser scores 0 or 1 and
                        // the winner 1 or 2 more. Example: loser 1, margin 2 gives "3 : 1".
                        targetScore2 = UnityEngine.Random.Range(0, 2);
                        targetScore1 = targetScore2 + UnityEngine.Random.Range(1, 3);
                    }
                    else
                    {
                        wins2++;
                        targetScore1 = UnityEngine.Random.Range(0, 2);
                        targetScore2 = targetScore1 + UnityEngine.Random.Range(1, 3);
                    }
                }

                saveSeasonKO(season, x, y, t1, t2, wins1, wins2);
                string scores = loadSeasonKOscores(season, x, y);
                // Games in a series are joined with ",  ", for example "2 : 0,  1 : 3".
                if (scores.Length > 0)
                    scores += ",  ";
                saveSeasonKOscores(season, x, y, scores + targetScore1.ToString() + " : " + targetScore2.ToString());

                simCount++;

                // The user has just won its series; the rest of that round must still be
                // simulated.
                if (((wins1 == best) && (t1 == selectedTeam1)) ||
                    ((wins2 == best) && (t2 == selectedTeam1)))
                {
                    concurrentRound = true;
                }

                // The user has just lost its series, so the remaining bracket needs no user input.
                if (((wins1 == best) && (t2 == selectedTeam1)) ||
                    ((wins2 == best) && (t1 == selectedTeam1)))
                {
                    userKO = true;
                }
            }
        }

        // auto-simulate rest of season up to this point:
        if (userKO && simCount > 0)
        {
            // Each pass returns the number of games played; the loop ends when a pass returns 0.
            // With userKO set, a pass that advances winners returns 1, so the loop keeps going
            // down to the final.
            while (simuKO(season, selectedTeam1, selectedTeam2, Game.Team.NotSet, userKO, 0, 0) != 0) { }
        }
        // current KO Bracket has been finished, but not the next round of the KO phase
        else if (concurrentRound && simCount > 0)
        {
            // Without userKO, the pass that advances winners returns 0, which stops the loop once
            // the user's next pairing is in place.
            while (simuKO(season, selectedTeam1, selectedTeam2, Game.Team.NotSet, userKO, 0, 0) != 0) { }
        }

        // next KO round, if previous

        if (simCount == 0)
        {
            // When nothing was playable, winners are moved into the next column; with userKO this
            // counts as progress, so the calling loop continues.
            if (nextKORound(season))
            {
                if (userKO)
                    simCount = 1;
            }
        }

        return simCount;
    }

    /// <summary>
    /// Feeds each pair of adjacent cells into the next column inward. Only the final pairing's
    /// result is returned, and it is false once the final cell is already filled.
    /// </summary>
    bool nextKORound(SeasonDefinition season)
    {
        // right side
        nextPair(season, 0, 0, 0, 1, 1, 0);
        // In eight-team seasons columns 0 and 6 are empty, so these pairs find no winners and
        // write nothing.
        nextPair(season, 0, 2, 0, 3, 1, 1);
        nextPair(season, 6, 0, 6, 1, 5, 0);
        nextPair(season, 6, 2, 6, 3, 5, 1);

        // final
        nextPair(season, 1, 0, 1, 1, 2, 0);
        nextPair(season, 5, 0, 5, 1, 4, 0);
        return nextPair(season, 2, 0, 4, 0, 3, 0);
    }

    /// <summary>
    /// Writes the two winners into (newx,newy) and clears that cell's scores. It returns false only
    /// if the target cell is already filled; it returns true even when either source series is
    /// still undecided and nothing was written.
    /// </summary>
    bool nextPair(SeasonDefinition season, int x1, int y1, int x2, int y2, int newx, int newy)
    {
        TeamDefinition t1 = null, t2 = null;
        int wins1 = 0, wins2 = 0;

        loadSeasonKO(season, newx, newy, ref t1, ref t2, ref wins1, ref wins2);
        if (t1 != null || t2 != null) // next battle aready initialized ?
            return false;

        int best = season.KoBestof / 2 + 1;
        loadSeasonKO(season, x1, y1, ref t1, ref t2, ref wins1, ref wins2);
        TeamDefinition winner1 = null;
        if (wins1 == best)
            winner1 = t1;
        else if (wins2 == best)
            winner1 = t2;

        loadSeasonKO(season, x2, y2, ref t1, ref t2, ref wins1, ref wins2);
        TeamDefinition winner2 = null;
        if (wins1 == best)
            winner2 = t1;
        else if (wins2 == best)
            winner2 = t2;

        if (winner1 != null && winner2 != null)
        {
            saveSeasonKO(season, newx, newy, winner1, winner2, 0, 0);
            saveSeasonKOscores(season, newx, newy, string.Empty); 
        }

        return true;
    }
    /// <summary>
    /// Value × 4 is the group's offset in the list built by sortSeasonEM; six groups give 24
    /// entries.
    /// </summary>
    enum EMGroup { A = 0, B, C, D, E, F };

    /// <summary>
    /// Seeds columns 0 and 6 with sixteen teams: all six group winners, all six runners-up and four
    /// third-placed teams, each picked from a set of three groups. The KO traversal covers columns
    /// 0 and 6 only when KoTeams is 16.
    /// </summary>
    void initKO_EM(SeasonDefinition season, TeamDefinition team1)
    {
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                saveSeasonKO(season, x, y, null, null, 0, 0);
                saveSeasonKOscores(season, x, y, string.Empty);
            }
        }

        int myGroup = -1;
        List<TeamDefinition> teamsSorted = sortSeasonEM(season, team1, ref myGroup);

        // The third-place picks run in this order, and each pick zeroes its team's points, so a
        // team already taken loses to the others in later picks.
        saveSeasonKO(season, 0, 0, GetGroupRank(teamsSorted, EMGroup.A, 2), GetGroupRank(teamsSorted, EMGroup.C, 2), 0, 0);
        saveSeasonKO(season, 0, 1, GetGroupRank(teamsSorted, EMGroup.D, 1), GetGroupRank(teamsSorted, EMGroup.B, EMGroup.E, EMGroup.F, team1, 3), 0, 0);
        saveSeasonKO(season, 0, 2, GetGroupRank(teamsSorted, EMGroup.B, 1), GetGroupRank(teamsSorted, EMGroup.A, EMGroup.C, EMGroup.D, team1, 3), 0, 0);
        saveSeasonKO(season, 0, 3, GetGroupRank(teamsSorted, EMGroup.F, 1), GetGroupRank(teamsSorted, EMGroup.E, 2), 0, 0);

        saveSeasonKO(season, 6, 0, GetGroupRank(teamsSorted, EMGroup.C, 1), GetGroupRank(teamsSorted, EMGroup.A, EMGroup.B, EMGroup.F, team1, 3), 0, 0);
        saveSeasonKO(season, 6, 1, GetGroupRank(teamsSorted, EMGroup.E, 1), GetGroupRank(teamsSorted, EMGroup.D, 2), 0, 0);
        saveSeasonKO(season, 6, 2, GetGroupRank(teamsSorted, EMGroup.A, 1), GetGroupRank(teamsSorted, EMGroup.C, EMGroup.D, EMGroup.E, team1, 3), 0, 0);
        saveSeasonKO(season, 6, 3, GetGroupRank(teamsSorted, EMGroup.B, 2), GetGroupRank(teamsSorted, EMGroup.F, 2), 0, 0);

        GameEngineStorage.Instance.Save();
    }

    TeamDefinition GetGroupRank(List<TeamDefinition> sorted, EMGroup group, int rank)
    {
        // Example: group C, rank 2 gives index 2*4 + 1 = 9.
        return sorted[(int)group * 4 + (rank - 1)];
    }

    /// <summary>
    /// Picks the highest-points team among the three groups' teams at the given rank; ties between
    /// them go to the earliest group argument.
    /// </summary>
    TeamDefinition GetGroupRank(List<TeamDefinition> sorted, EMGroup group1, EMGroup group2, EMGroup group3, TeamDefinition selectedTeam, int rank)
    {
        TeamDefinition t1 = sorted[(int)group1 * 4 + (rank - 1)];
        TeamDefinition t2 = sorted[(int)group2 * 4 + (rank - 1)];
        TeamDefinition t3 = sorted[(int)group3 * 4 + (rank - 1)];

        int pt1 = t1.points;
        int pt2 = t2.points;
        int pt3 = t3.points;
        TeamDefinition select = null;
        if (pt1 >= pt2 && pt1 >= pt3)
        {
            select = t1;
        }
        else if (pt2 >= pt1 && pt2 >= pt3)
        {
            select = t2;
        }
        else if (pt3 >= pt1 && pt3 >= pt2)
        {
            select = t3;
        }

        // favor the selected team on tie
        if (t1 == selectedTeam || t2 == selectedTeam || t3  == selectedTeam)
        {
            if (select != selectedTeam && select.points == selectedTeam.points)
            {
                select = selectedTeam;
            }
        }

        // best thus far loses its points so it is not picked again
        select.points = 0;

        return select;
    }
    /// <summary>
    /// Builds the end-of-season message and returns the stored finishing rank. Grouped seasons
    /// store a group position when the round-robin ends, so their podium text is shown only once
    /// the team has qualified for KO.
    /// </summary>
    public int GetSeasonResult(SeasonDefinition season, ref string text)
    {
        text = string.Empty;
        int rank = getSeasonLastFinishingRank(season);
        if (rank >= 1 && rank <= 3 && (!season.isEM || qualifiedForKOphase(season)))
        {
            // Index 0 is unused; rank 1 to 3 selects the message directly.
            string[] ranks = { "", "YOU ARE THE WINNER", "YOU WON SECOND PLACE", "YOU WON THIRD PLACE" };
            text = "CONGRATULATIONS ... " + ranks[rank];
        }
        else
        {
            if (hasSeasonGotKOphase(season))
            {
                if (!qualifiedForKOphase(season))
                {
                    text = "SORRY, NOT QUALIFIED FOR KO ROUNDS";
                    // The rank is left out for grouped seasons because it is only a position
                    // within the group.
                    if (!season.isEM)
                        text += " ... YOUR RANK: " + rank;
                }
                else
                {
                    int koRound = getSeasonLastFinishingKORound(season);
                    // A 16-team champion appears in columns 0–3 (4 cells, FINALS), but an 8-team
                    // champion only in 1–3 (3 cells), so one is added. Example: an 8-team
                    // quarterfinal loser has 1 cell, which becomes 2, QUARTERFINALS.
                    if (season.KoTeams == 8)
                        ++koRound; // getBestKORound() got confused

                    string[] roundNames = { "", "ROUND OF LAST 16", "QUARTERFINALS", "SEMIFINALS", "FINALS" };
                    text = "CONGRATULATIONS ... KO ROUND REACHED: " + roundNames[koRound];
                }
            }
            else
            {
                // In a round-robin-only season, a rank outside 1 to 3 is shown as a number.
                text = "YOUR RANK: " + rank;
            }
        }

        return rank;
    }

}
