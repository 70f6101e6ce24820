// Plain stand-in for part of the Unity engine: Input (touches and mouse), Touch and TouchPhase.
// There is no device: the host or a test sets the touches through SetTouches.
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
	/// The stand-in plays a touch-screen device with no mouse: no mouse button is ever pressed.
	/// </summary>
	public static class Input
	{
		static Touch[] currentTouches = new Touch[0];

		public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
		public static bool touchSupported { get { return true; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		// Host entry points (the device's part).

		public static void SetTouches(params Touch[] touches) { currentTouches = (Touch[])touches.Clone(); }

		/// <summary>Back to no touches.</summary>
		public static void ResetInput() { currentTouches = new Touch[0]; }
	}
}
