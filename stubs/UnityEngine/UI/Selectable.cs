// Plain stand-in for part of the Unity engine: the UI controls Selectable, Button, Slider and
// InputField. There is no input module: a host or test calls OnPointerClick or sets values.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		/// <summary>
		/// The target graphic as an Image; with none set, the Image on the same GameObject (the
		/// one the editor wires when the control is added).
		/// </summary>
		public Image image
		{
			get { return targetGraphic != null ? targetGraphic as Image : GetComponent<Image>(); }
			set { targetGraphic = value; }
		}

		/// <summary>interactable, and no enabled CanvasGroup here or above (up to one that ignores
		/// its parents) has interactable off.</summary>
		public virtual bool IsInteractable()
		{
			if (!interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
					{
						continue;
					}
					if (!group.interactable)
					{
						return false;
					}
					stop |= group.ignoreParentGroups;
				}
				if (stop)
				{
					break;
				}
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A left click on an active, interactable button invokes onClick.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return;
			}
			onClick.Invoke();
		}
	}

	/// <summary>
	/// value stays within 0..maxValue; a change of value, also one caused by a new maxValue,
	/// invokes onValueChanged with the new value.
	/// </summary>
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			float newValue = Mathf.Clamp(input, 0f, m_MaxValue);
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			onValueChanged.Invoke(newValue);
		}
	}

	/// <summary>Setting text to another value invokes onValueChanged.</summary>
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? "";
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				onValueChanged.Invoke(newText);
			}
		}
	}
}
