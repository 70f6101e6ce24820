// Plain stand-in for part of the Unity engine: Canvas and CanvasGroup. Nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		/// <summary>The UI scale; 1 unless set (a canvas scaler would set it).</summary>
		public float scaleFactor = 1f;
	}

	/// <summary>Fades and locks a UI subtree: UI Selectables below a group that is not
	/// interactable are not interactable.</summary>
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		/// <summary>When set, groups above this one are not consulted.</summary>
		public bool ignoreParentGroups;
	}
}
