// Plain stand-in for part of the Unity engine: Camera. Nothing is rendered; it keeps what the
// frustum tests read (GeometryUtility) and its render target.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public RenderTexture targetTexture;

		/// <summary>Width over height of the screen (Screen.width / Screen.height).</summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}
}
