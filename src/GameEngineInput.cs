using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

/// <summary>
/// Input for the game: touches and mouse from Unity, controller actions through Rewired, and the
/// UI selection through the current EventSystem.
/// </summary>
[Prefab]
public class GameEngineInput : GameEngineSingleton<GameEngineInput> {

	private GameEngineInput() : base() {
	}

	public bool hasTouch {
		get { return Input.touchSupported; }
	}

	public Touch[] touches {
		get { return Input.touches; }
	}

	public Vector3 mousePosition {
		get { return Input.mousePosition; }
	}

	public bool GetMouseButton(int button) {
		return Input.GetMouseButton(button);
	}

	public bool GetMouseButtonDown(int button) {
		return Input.GetMouseButtonDown(button);
	}

	public bool GetMouseButtonUp(int button) {
		return Input.GetMouseButtonUp(button);
	}

	public float GetAxis(string action, int player) {
		return ReInput.players.GetPlayer(player).GetAxis(action);
	}

	/// <summary>
	/// Whether the action's button is held by the player; for player -1 by any player.
	/// </summary>
	public bool GetButton(string action, int player) {
		if(player != -1)
			return ReInput.players.GetPlayer(player).GetButton(action);
		foreach(Player p in ReInput.players.GetPlayers()) {
			if(p.GetButton(action))
				return true;
		}
		return false;
	}

	public bool GetButtonDown(string action, int player) {
		return ReInput.players.GetPlayer(player).GetButtonDown(action);
	}

	public int ConnectedControllersCount() {
		return ReInput.controllers.joystickCount;
	}

	/// <summary>
	/// The UI object selected in the current EventSystem (none without one).
	/// </summary>
	public GameObject selectedGameObject {
		get { return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; }
		set {
			if(EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(value);
		}
	}

	public void SendNavigationEvents(bool send) {
		if(EventSystem.current != null)
			EventSystem.current.sendNavigationEvents = send;
	}
}
