using UnityEngine;

/// <summary>
/// Achievements and leaderboards. The game service is not part of this build: requests are logged.
/// </summary>
[Prefab]
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter> {

	private GameEngineGameCenter() : base() {
	}

	public void UnlockAchievement(string achievementId) {
		Debug.Log("GameEngineGameCenter: unlock achievement " + achievementId);
	}

	public void SubmitScore(long score, string leaderboardId) {
		Debug.Log("GameEngineGameCenter: submit score " + score + " to " + leaderboardId);
	}

	public void SetGameProgress(float progress) {
		Debug.Log("GameEngineGameCenter: game progress " + progress);
	}

	public void ShowLeaderboards() {
		Debug.Log("GameEngineGameCenter: show leaderboards");
	}
}
