// Plain stand-in for part of the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// Turning a MonoBehaviour on or off on an active object sends OnEnable or OnDisable.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
					return;
				m_Enabled = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				if (behaviour != null && !m_Destroyed && m_GameObject.activeInHierarchy)
				{
					if (value)
						behaviour.Activate();
					else
						behaviour.Deactivate(false);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
	}
}
