// Plain stand-in for part of the Unity engine: Material and PhysicMaterial. Nothing is drawn;
// a material keeps its colour properties and main texture offset.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		/// <summary>The placeholder a loader makes for missing art: white.</summary>
		protected Material() { }

		/// <summary>A copy of source's properties.</summary>
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			mainTextureOffset = source.mainTextureOffset;
		}

		/// <summary>The "_Color" property; white until set.</summary>
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Vector2 mainTextureOffset { get; set; }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		/// <summary>A property never set reads as white.</summary>
		public Color GetColor(string propertyName)
		{
			Color color;
			return colors.TryGetValue(propertyName, out color) ? color : Color.white;
		}

	}

	/// <summary>A collider's surface; only its name is read.</summary>
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }

		public PhysicMaterial(string name) { this.name = name; }
	}
}
