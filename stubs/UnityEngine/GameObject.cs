// Plain stand-in for part of the Unity engine: GameObject (components, active state, lookup by
// name) and the activation that sends Awake, OnEnable and OnDisable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every live GameObject, in creation order.
		internal static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_DontDestroyOnLoad;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool active)
		{
			m_Name = name;
			m_Active = active;
			m_Transform = (Transform)Activator.CreateInstance(typeof(Transform), true);
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			s_All.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get { return m_Active && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == m_Active)
				return;
			bool wasActive = activeInHierarchy;
			m_Active = value;
			HierarchyChanged(this, wasActive);
		}

		// Sends the messages for a change of activeInHierarchy of go and its subtree.
		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			bool isActive = go.activeInHierarchy;
			if (isActive != wasActive)
				Activate(go, isActive);
		}

		static void Activate(GameObject go, bool active)
		{
			foreach (Component component in go.m_Components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour == null || component.m_GameObject != go)
					continue;
				if (active)
					behaviour.Activate();
				else
					behaviour.Deactivate(true);
				if (go.activeInHierarchy != active)
					return;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_Active && child.m_Parent == go.m_Transform)
					Activate(child.m_GameObject, active);
				if (go.activeInHierarchy != active)
					return;
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Adds the component (and first the ones its [RequireComponent] asks for); it awakes at
		// once when the object is active in the hierarchy.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			}
			Component component = AddComponentInternal(componentType);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && activeInHierarchy)
				behaviour.Activate();
			return component;
		}

		// Creates and attaches the component without sending any message. A RectTransform
		// takes the place of the plain Transform.
		internal Component AddComponentInternal(Type componentType)
		{
			if (componentType == typeof(Transform))
				return m_Transform;
			if (componentType == typeof(RectTransform))
			{
				if (m_Transform is RectTransform)
					return m_Transform;
				Transform old = m_Transform;
				RectTransform rectTransform = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
				rectTransform.m_GameObject = this;
				rectTransform.CopyFrom(old);
				rectTransform.m_Parent = old.m_Parent;
				if (old.m_Parent != null)
					old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rectTransform;
				rectTransform.m_Children.AddRange(old.m_Children);
				foreach (Transform child in old.m_Children)
					child.m_Parent = rectTransform;
				m_Components[m_Components.IndexOf(old)] = rectTransform;
				m_Transform = rectTransform;
				old.m_Destroyed = true;
				return rectTransform;
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
				MonoBehaviour.s_All.Add(behaviour);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
				if (component is T)
					return (T)(object)component;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_Components)
				if (type.IsInstanceOfType(component))
					return component;
			return null;
		}

		// The component whose class has that name.
		public Component GetComponent(string type)
		{
			foreach (Component component in m_Components)
				if (component.GetType().Name == type)
					return component;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in m_Components)
				if (component is T)
					found.Add((T)(object)component);
			return found.ToArray();
		}

		// The first component of type T on this object or its active descendants, depth first.
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		// As above; with includeInactive, inactive objects are searched too.
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			foreach (Transform child in m_Transform.m_Children)
			{
				if (found != null)
					break;
				found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
			}
			return found;
		}

		// The active GameObject of that name, or at that path of names separated by '/'.
		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in s_All)
			{
				if (!go.activeInHierarchy)
					continue;
				if (slash < 0)
				{
					if (go.m_Name == name)
						return go;
				}
				else if (go.m_Transform.m_Parent == null && go.m_Name == first)
				{
					Transform found = go.m_Transform.Find(path.Substring(slash + 1));
					if (found != null && found.m_GameObject.activeInHierarchy)
						return found.m_GameObject;
				}
			}
			return null;
		}
	}
}
