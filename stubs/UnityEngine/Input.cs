// Plain stand-in for part of the Unity engine: Input (touches and mouse), Touch and TouchPhase.
// There is no device: the host or a test sets the input state through the Set... methods.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Touches stay as set until set again: the host gives each frame's touches with their phases.
	/// A mouse button pressed or released by SetMouseButton between frames reads as Down or Up
	/// during the next frame only (Time.frameCount + 1), and as held until released.
	/// </summary>
	public static class Input
	{
		static Touch[] currentTouches = new Touch[0];
		static readonly bool[] buttons = new bool[3];
		static readonly int[] buttonChangedFrame = { -1, -1, -1 };

		public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
		/// <summary>True (the stand-in plays a touch-screen device) until set.</summary>
		public static bool touchSupported { get; private set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && buttonChangedFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && buttonChangedFrame[button] == Time.frameCount; }

		// Host entry points (the device's part).

		public static void SetTouches(params Touch[] touches) { currentTouches = (Touch[])touches.Clone(); }

		public static void SetTouchSupported(bool supported) { touchSupported = supported; }

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		/// <summary>Presses (true) or releases (false) mouse button 0, 1 or 2 for the next frame on.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (buttons[button] != pressed)
			{
				buttons[button] = pressed;
				buttonChangedFrame[button] = Time.frameCount + 1;
			}
		}

		/// <summary>Back to no touches, no buttons, touch supported.</summary>
		public static void ResetInput()
		{
			currentTouches = new Touch[0];
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = false;
				buttonChangedFrame[i] = -1;
			}
			touchSupported = true;
			mousePosition = Vector3.zero;
		}
	}
}
