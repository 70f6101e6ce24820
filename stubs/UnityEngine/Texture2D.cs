// Plain stand-in for part of the Unity engine: Texture2D, with its pixels kept in memory and
// PNG/JPG decoding and encoding through the StbImageSharp and StbImageWriteSharp packages.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using ReadComponents = StbImageSharp.ColorComponents;
using WriteComponents = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
	/// <summary>
	/// Pixels are kept as Color values, row by row from the bottom row up, as Unity's GetPixels
	/// returns them. A new texture is blank (transparent black). There is no GPU copy, so Apply
	/// has nothing to upload.
	/// </summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		/// <summary>The placeholder a loader makes for missing art: 4x4 and blank.</summary>
		protected Texture2D() : this(4, 4) { }

		public Texture2D(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
			{
				throw new System.ArgumentException("SetPixels: the array holds " + colors.Length + " colours, the texture " + pixels.Length + " pixels.");
			}
			System.Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>Changes the size; as in Unity the old contents are not kept.</summary>
		public bool Resize(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
			pixels = new Color[width * height];
			return true;
		}

		public void Apply() { }

		/// <summary>
		/// Replaces the contents with the decoded PNG or JPG and takes its size. False, with the
		/// texture unchanged, when the data is not an image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, ReadComponents.RedGreenBlueAlpha);
			}
			catch (System.Exception)
			{
				return false;
			}
			if (image == null || image.Data == null)
			{
				return false;
			}
			textureWidth = image.Width;
			textureHeight = image.Height;
			pixels = new Color[textureWidth * textureHeight];
			for (int y = 0; y < textureHeight; y++)
			{
				// Stb rows run from the top; Unity's from the bottom.
				int source = (textureHeight - 1 - y) * textureWidth * 4;
				for (int x = 0; x < textureWidth; x++, source += 4)
				{
					pixels[y * textureWidth + x] = new Color(image.Data[source] / 255f, image.Data[source + 1] / 255f, image.Data[source + 2] / 255f, image.Data[source + 3] / 255f);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(TopDownBytes(4), textureWidth, textureHeight, WriteComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		/// <summary>JPG has no alpha; quality 1 to 100, 75 by default as in Unity.</summary>
		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(TopDownBytes(3), textureWidth, textureHeight, WriteComponents.RedGreenBlue, stream, quality);
				return stream.ToArray();
			}
		}

		byte[] TopDownBytes(int components)
		{
			byte[] data = new byte[textureWidth * textureHeight * components];
			int target = 0;
			for (int y = textureHeight - 1; y >= 0; y--)
			{
				for (int x = 0; x < textureWidth; x++)
				{
					Color32 c = pixels[y * textureWidth + x];
					data[target++] = c.r;
					data[target++] = c.g;
					data[target++] = c.b;
					if (components == 4)
					{
						data[target++] = c.a;
					}
				}
			}
			return data;
		}
	}
}
