// Plain stand-in for part of the Unity engine: Sprite, a rectangle of a texture.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		/// <summary>The placeholder a loader makes for missing art: no texture.</summary>
		protected Sprite() { }

		/// <summary>Only the texture is kept: nothing reads the area, pivot or scale.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			return sprite;
		}
	}
}
