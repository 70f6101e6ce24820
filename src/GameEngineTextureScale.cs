using UnityEngine;

/// <summary>
/// Resizes textures in place.
/// </summary>
public class GameEngineTextureScale
{
	/// <summary>
	/// Resizes the texture to width x height, each new pixel blended from the four nearest source
	/// pixels (bilinear), corners mapped onto corners.
	/// </summary>
	public static void Bilinear(Texture2D texture, int width, int height)
	{
		int sourceWidth = texture.width;
		int sourceHeight = texture.height;
		Color[] source = texture.GetPixels();
		Color[] pixels = new Color[width * height];
		float ratioX = (width > 1) ? (float)(sourceWidth - 1) / (width - 1) : 0;
		float ratioY = (height > 1) ? (float)(sourceHeight - 1) / (height - 1) : 0;

		for (int y = 0; y < height; y++)
		{
			float sy = y * ratioY;
			int y0 = (int)sy;
			int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
			float fy = sy - y0;
			for (int x = 0; x < width; x++)
			{
				float sx = x * ratioX;
				int x0 = (int)sx;
				int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
				float fx = sx - x0;
				Color bottom = Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], fx);
				Color top = Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], fx);
				pixels[y * width + x] = Color.Lerp(bottom, top, fy);
			}
		}

		texture.Resize(width, height);
		texture.SetPixels(pixels);
		texture.Apply();
	}
}
