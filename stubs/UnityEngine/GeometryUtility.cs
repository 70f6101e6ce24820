// Plain stand-in for part of the Unity engine: GeometryUtility, camera frustum tests.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// <summary>
		/// The six planes of the camera's view frustum, normals pointing inward, in Unity's order:
		/// left, right, bottom, top, near, far. Built from the camera's world position and rotation,
		/// its vertical field of view, its aspect (the screen's) and its clip planes.
		/// </summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 position = camera.transform.position;
			Quaternion rotation = camera.transform.rotation;
			Vector3 forward = rotation * Vector3.forward;
			Vector3 up = rotation * Vector3.up;
			Vector3 right = rotation * Vector3.right;
			float tanVertical = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float tanHorizontal = tanVertical * camera.aspect;
			return new Plane[] {
				new Plane(forward * tanHorizontal + right, position),
				new Plane(forward * tanHorizontal - right, position),
				new Plane(forward * tanVertical + up, position),
				new Plane(forward * tanVertical - up, position),
				new Plane(forward, position + forward * camera.nearClipPlane),
				new Plane(-forward, position + forward * camera.farClipPlane)
			};
		}

		/// <summary>
		/// True when the box is inside or crosses every plane: for each plane the box corner
		/// farthest along the normal must not lie behind it.
		/// </summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal;
				Vector3 corner = new Vector3(
					bounds.center.x + (n.x >= 0f ? bounds.extents.x : -bounds.extents.x),
					bounds.center.y + (n.y >= 0f ? bounds.extents.y : -bounds.extents.y),
					bounds.center.z + (n.z >= 0f ? bounds.extents.z : -bounds.extents.z));
				if (plane.GetDistanceToPoint(corner) < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
