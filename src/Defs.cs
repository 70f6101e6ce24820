/*
 * Holds shared constants and static settings: prefab paths, focus-flash tuning, palette colors,
 * leaderboard and achievement identifiers, and the recording length. The non-const fields are
 * plain statics, so code may reassign them at runtime.
 */
using UnityEngine;

public class Defs {

	public const string kGameConfigurationPrefab = "Prefabs/GameConfiguration";
	public const string kGameEngineAnalyticsPrefab = "Prefabs/GameEngineAnalytics";
	public const string kGameEngineInAppPurchasePrefab = "Prefabs/GameEngineInAppPurchase";

	public const float kGameEngineFocusDefaultFlashMin = 0.3f;
	public const float kGameEngineFocusDefaultFlashSpeed = 6f;
	public const float kGameEngineFocusDefaultFlashMultiplier = 0.3f;

	/// <summary>
	/// Colors built from three components get alpha 1. colorBlue is the only partly transparent
	/// one.
	/// </summary>
	public static Color kGameEngineFocusDefaultColorNormal = new Color(1f, 1f, 1f, 1f);
	public static Color kGameEngineFocusDefaultColorFocus = Color.red;

	public static Color colorGreen = new Color(0.67f, 0.74f, 0.38f);
	public static Color colorYellow = new Color(0.98f, 0.57f, 0.21f);
	public static Color colorGray = new Color(0.42f, 0.42f, 0.42f);
	public static Color colorRed = new Color(1f, 0.0f, 0.0f);
	public static Color colorRedLight = new Color(0.5f, 0.16f, 0.16f);
	public static Color colorBlue = new Color(0.12f, 0.16f, 0.18f, 0.84f);

	/// <summary>
	/// Each leaderboard has two identifier fields, the second holding a short plain name.
	/// </summary>
	public static string leaderboardWorldRankings = "YOUR_LEADERBOARD_WORLD_RANKINGS_ID";
    public static string leaderboardWorldRankingsAmazon = "WorldRankings";
	public static string leaderboardSkillgame = "YOUR_LEADERBOARD_SKILLGAME_ID";
    public static string leaderboardSkillgameAmazon = "Skillgame";

	public static string achievementFirstGoal = "YOUR_ACHIEVEMENT_FIRST_GOAL_ID";
	public static string achievement3GoalsInGame = "YOUR_ACHIEVEMENT_3_GOALS_IN_GAME_ID";
	public static string achievement5GoalsInGame = "YOUR_ACHIEVEMENT_5_GOALS_IN_GAME_ID";
	public static string achievementFirstWin = "YOUR_ACHIEVEMENT_FIRST_WIN_ID";
	public static string achievementPenaltyGoal = "YOUR_ACHIEVEMENT_PENALTY_GOAL_ID";
	public static string achievementBallPossession = "YOUR_ACHIEVEMENT_BALL_POSSESSION_ID";

	public static int recordTimeInSeconds = 10; // seconds
	/// <summary>
	/// Computed once at static initialisation as 10 × 60 = 600, which assumes 60 frames per second.
	/// Later changes to recordTimeInSeconds do not update it.
	/// </summary>
	public static int recordFrames = recordTimeInSeconds * 60; // frames
}
