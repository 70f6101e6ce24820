// Plain stand-in for part of the Unity engine: Renderer, SpriteRenderer, MeshRenderer and
// SkinnedMeshRenderer. Nothing is drawn; they keep their materials, colour and visibility.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		// Renderers whose materials are their own copies; kept outside the fields so that an
		// Instantiate copy makes its own copies again.
		static readonly ConditionalWeakTable<Renderer, object> instanced = new ConditionalWeakTable<Renderer, object>();

		bool materialsInstanced
		{
			get { object mark; return instanced.TryGetValue(this, out mark); }
			set { instanced.AddOrUpdate(this, this); }
		}

		/// <summary>The first shared material.</summary>
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set
			{
				if (sharedMaterials.Length == 0)
				{
					sharedMaterials = new Material[1];
				}
				sharedMaterials[0] = value;
			}
		}

		/// <summary>
		/// This renderer's own materials: on first use each shared material is copied (named
		/// "name (Instance)") and the copies become the renderer's materials, as in Unity.
		/// </summary>
		public Material[] materials
		{
			get
			{
				if (!materialsInstanced)
				{
					Material[] copies = new Material[sharedMaterials.Length];
					for (int i = 0; i < copies.Length; i++)
					{
						if (sharedMaterials[i] != null)
						{
							copies[i] = new Material(sharedMaterials[i]);
							copies[i].name = sharedMaterials[i].name + " (Instance)";
						}
					}
					sharedMaterials = copies;
					materialsInstanced = true;
				}
				return (Material[])sharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = (Material[])value.Clone();
				materialsInstanced = true;
			}
		}

		/// <summary>The first of materials.</summary>
		public Material material
		{
			get
			{
				Material[] all = materials;
				return all.Length > 0 ? all[0] : null;
			}
			set { sharedMaterial = value; materialsInstanced = true; }
		}

		/// <summary>World box: centred on the transform's position, as large as its lossy scale.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
