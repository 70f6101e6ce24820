using UnityEngine;

/// <summary>
/// Debug support singleton, started with the GameEngine.
/// </summary>
[Prefab]
public class GameEngineDebugSupport : GameEngineSingleton<GameEngineDebugSupport> {

	private GameEngineDebugSupport() : base() {
	}
}
