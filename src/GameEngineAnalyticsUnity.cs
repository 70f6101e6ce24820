using UnityEngine;

/// <summary>
/// Engine analytics singleton, started with the GameEngine. The analytics service is not part of
/// this build.
/// </summary>
[Prefab]
public class GameEngineAnalyticsUnity : GameEngineSingleton<GameEngineAnalyticsUnity> {

	private GameEngineAnalyticsUnity() : base() {
	}
}
