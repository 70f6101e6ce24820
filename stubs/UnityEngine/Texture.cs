// Plain stand-in for part of the Unity engine: Texture, the base of every texture asset.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int textureWidth;
		protected int textureHeight;

		protected Texture() { }

		public int width { get { return textureWidth; } }
		public int height { get { return textureHeight; } }
	}
}
