// Plain stand-in for part of the Unity engine: Sprite, a rectangle of a texture.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>The sprite's area within its texture, in pixels.</summary>
		public Rect rect { get; private set; }
		/// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>The placeholder a loader makes for missing art: no texture, empty rect.</summary>
		protected Sprite()
		{
			pixelsPerUnit = 100f;
		}

		/// <summary>pivot is relative to the rect (0.5, 0.5 is its centre).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}
	}
}
