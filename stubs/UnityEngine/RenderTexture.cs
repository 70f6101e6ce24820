// Plain stand-in for part of the Unity engine: RenderTexture, a camera's render target. Nothing
// is rendered; it keeps its size, depth, format and created state.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7
	}

	public class RenderTexture : Texture
	{
		bool created;

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		protected RenderTexture() : this(256, 256, 24, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			textureWidth = width;
			textureHeight = height;
			this.depth = depth;
			this.format = format;
		}

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		/// <summary>Creates the (absent) hardware texture; true once created.</summary>
		public bool Create()
		{
			created = true;
			return true;
		}

		public void Release() { created = false; }

		public bool IsCreated() { return created; }
	}
}
