// Plain stand-in for part of the Unity engine: Bounds, an axis-aligned box.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		/// <summary>Half the size.</summary>
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.extents = size * 0.5f;
		}
	}
}
