// Plain stand-in for part of the Unity engine: QualitySettings. Nothing is rendered; the current
// level is kept.
namespace UnityEngine
{
	/// <summary>Three levels, "Low", "Medium", "High"; "Medium" until set.</summary>
	public static class QualitySettings
	{
		static int level = 1;

		public static string[] names { get { return new string[] { "Low", "Medium", "High" }; } }

		public static int GetQualityLevel() { return level; }

		/// <summary>An index outside the names is ignored.</summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			if (index >= 0 && index < names.Length)
			{
				level = index;
			}
		}
	}
}
