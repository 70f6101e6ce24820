// Plain stand-in for part of the Unity engine: ScrollRect, a view that scrolls its content.
// Nothing is drawn; the content is moved as Unity moves it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The normalized positions relate the content's rectangle to the view's (this object's
	/// RectTransform), both measured in the view's local space: 0 shows the content's
	/// left (bottom) edge, 1 its right (top) edge. Setting one moves the content. Dragging with the
	/// left button moves the content with the pointer (screen positions taken as world positions,
	/// as on an overlay canvas) and keeps it within the view; there is no inertia or elasticity.
	/// </summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;

		Vector3 pointerStart;
		Vector3 contentStart;
		bool dragging;

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		Transform view { get { return transform; } }

		Rect viewRect
		{
			get
			{
				RectTransform rt = view as RectTransform;
				return rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		// The content's extent along axis 0 (x) or 1 (y) in the view's local space.
		void ContentExtent(int axis, out float min, out float size)
		{
			Rect r = content.rect;
			Vector3 a = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)));
			Vector3 b = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
			float from = axis == 0 ? a.x : a.y;
			float to = axis == 0 ? b.x : b.y;
			min = System.Math.Min(from, to);
			size = System.Math.Abs(to - from);
		}

		float GetNormalized(int axis)
		{
			if (content == null)
			{
				return 0f;
			}
			float contentMin, contentSize;
			ContentExtent(axis, out contentMin, out contentSize);
			Rect vr = viewRect;
			float viewMin = axis == 0 ? vr.xMin : vr.yMin;
			float hidden = contentSize - (axis == 0 ? vr.width : vr.height);
			if (hidden <= 0f)
			{
				return viewMin > contentMin ? 1f : 0f;
			}
			return (viewMin - contentMin) / hidden;
		}

		void SetNormalized(float value, int axis)
		{
			if (content == null)
			{
				return;
			}
			float contentMin, contentSize;
			ContentExtent(axis, out contentMin, out contentSize);
			Rect vr = viewRect;
			float viewMin = axis == 0 ? vr.xMin : vr.yMin;
			float hidden = contentSize - (axis == 0 ? vr.width : vr.height);
			float shift = viewMin - value * hidden - contentMin;
			if (shift != 0f)
			{
				Vector3 step = axis == 0 ? new Vector3(shift, 0f, 0f) : new Vector3(0f, shift, 0f);
				content.position = content.position + (view.TransformPoint(step) - view.TransformPoint(Vector3.zero));
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null)
			{
				return;
			}
			pointerStart = view.InverseTransformPoint(eventData.position);
			contentStart = content.position;
			dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			Vector3 offset = view.InverseTransformPoint(eventData.position) - pointerStart;
			if (!horizontal)
			{
				offset.x = 0f;
			}
			if (!vertical)
			{
				offset.y = 0f;
			}
			offset.z = 0f;
			content.position = contentStart + (view.TransformPoint(offset) - view.TransformPoint(Vector3.zero));
			for (int axis = 0; axis < 2; axis++)
			{
				float contentMin, contentSize;
				ContentExtent(axis, out contentMin, out contentSize);
				Rect vr = viewRect;
				if (contentSize > (axis == 0 ? vr.width : vr.height))
				{
					SetNormalized(Mathf.Clamp01(GetNormalized(axis)), axis);
				}
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				dragging = false;
			}
		}
	}
}
