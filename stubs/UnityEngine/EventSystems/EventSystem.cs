// Plain stand-in for part of the Unity engine: the UI event system (EventSystem, UIBehaviour,
// event data and the handler interfaces). There is no input module: a host or test builds the
// event data and calls the handlers itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	/// <summary>Base of the UI components.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>Enabled and its GameObject active in the hierarchy.</summary>
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>
	/// current is the most recently enabled EventSystem that is still enabled (or the one a host
	/// set). It keeps the selected GameObject and the navigation switch.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
		static EventSystem currentSystem;

		public bool sendNavigationEvents = true;
		GameObject selected;

		public static EventSystem current { get { return currentSystem; } set { currentSystem = value; } }

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

		protected virtual void OnEnable()
		{
			enabledSystems.Remove(this);
			enabledSystems.Add(this);
			currentSystem = this;
		}

		protected virtual void OnDisable()
		{
			enabledSystems.Remove(this);
			if (currentSystem == this)
			{
				currentSystem = enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;
			}
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

		public EventSystem eventSystem { get; private set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		/// <summary>Screen position now.</summary>
		public Vector2 position { get; set; }
		/// <summary>Screen position where the press began.</summary>
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
	}
}
