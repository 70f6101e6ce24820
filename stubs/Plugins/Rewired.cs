// Plain stand-in for the Rewired controller plug-in: four players whose axes and buttons, by
// action name, and a joystick count are set by the host or a test as a device would set them.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		// The frame in which each button's last press or release is seen.
		private readonly Dictionary<string, int> changedFrames = new Dictionary<string, int>();

		public float GetAxis(string actionName)
		{
			float value;
			return axes.TryGetValue(actionName, out value) ? value : 0f;
		}

		public bool GetButton(string actionName)
		{
			bool pressed;
			return buttons.TryGetValue(actionName, out pressed) && pressed;
		}

		// True only during the frame that first sees the press.
		public bool GetButtonDown(string actionName)
		{
			int frame;
			return GetButton(actionName) && changedFrames.TryGetValue(actionName, out frame) && frame == Time.frameCount;
		}

		// Device side: the axis' current value.
		public void SetAxis(string actionName, float value)
		{
			axes[actionName] = value;
		}

		// Device side: the button is pressed or released between frames; the next frame sees it.
		public void SetButton(string actionName, bool pressed)
		{
			if (GetButton(actionName) != pressed)
				changedFrames[actionName] = Time.frameCount + 1;
			buttons[actionName] = pressed;
		}
	}

	public class PlayerHelper
	{
		private readonly List<Player> players = new List<Player>();

		internal PlayerHelper()
		{
			for (int i = 0; i < 4; i++)
				players.Add(new Player());
		}

		public Player GetPlayer(int playerId)
		{
			return playerId >= 0 && playerId < players.Count ? players[playerId] : null;
		}

		public IList<Player> GetPlayers()
		{
			return players;
		}
	}

	public class ControllerHelper
	{
		// Set by the host or a test as joysticks are plugged in or removed.
		public int joystickCount { get; set; }
	}

	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
	}
}
