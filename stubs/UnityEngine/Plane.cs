// Plain stand-in for part of the Unity engine: Plane, a plane in 3D space.
namespace UnityEngine
{
	/// <summary>The points p with Dot(normal, p) + distance = 0; the normal side is positive.</summary>
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }
	}
}
