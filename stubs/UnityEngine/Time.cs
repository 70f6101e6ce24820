// Plain stand-in for part of the Unity engine: Time. Every clock is advanced by StandIn.Tick
// only, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
