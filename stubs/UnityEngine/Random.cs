// Plain stand-in for part of the Unity engine: Random, the engine's random number source.
namespace UnityEngine
{
	/// <summary>
	/// One shared generator (System.Random). InitState(seed) makes the sequence repeatable; until it
	/// is called the seed is taken from the clock, as Unity seeds itself at start.
	/// </summary>
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return generator.Next(0x1000001) / (float)0x1000000; } }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + value * (max - min); }

		/// <summary>
		/// An int in [min, max): the top is excluded. min == max gives min; with max below min the
		/// result lies in (max, min].
		/// </summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (min < max)
			{
				return generator.Next(min, max);
			}
			return generator.Next(max + 1, min + 1);
		}
	}
}
