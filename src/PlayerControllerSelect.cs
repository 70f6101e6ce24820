using UnityEngine;

/// <summary>
/// One controller on the side selection screen: pushing its stick left picks the left team
/// (Team1), right the right team (Team2).
/// </summary>
public class PlayerControllerSelect : MonoBehaviour
{
	/// <summary>
	/// Controller (player) index, 0 to 3.
	/// </summary>
	public int playerIndex;
	public Game.Team team = Game.Team.NotSet;

	void Update()
	{
		if (!IsReady())
		{
			return;
		}

		float axis = GameEngineSingleton<GameEngineInput>.Instance.GetAxis("Move Horizontal", playerIndex);
		if (axis < -0.5f)
		{
			team = Game.Team.Team1;
		}
		else if (axis > 0.5f)
		{
			team = Game.Team.Team2;
		}
	}

	/// <summary>
	/// True when this row's controller is connected.
	/// </summary>
	public bool IsReady()
	{
		return playerIndex < GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount();
	}

	public bool IsAssignedToTeam()
	{
		return team != Game.Team.NotSet;
	}
}
