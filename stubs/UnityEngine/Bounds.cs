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

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}
}
