// Plain stand-in for part of the Unity engine: UnityEngine.Object (name, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectOfType, and the comparison that treats a destroyed object as null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		// Objects whose Destroy is pending.
		static readonly List<Object> s_PendingDestroys = new List<Object>();

		// A component's name is its GameObject's.
		public string name
		{
			// Reading or setting name on a destroyed object works in this stub, unlike Unity,
			// which throws a MissingReferenceException.
			get
			{
				Component component = this as Component;
				return component != null && component.m_GameObject != null ? component.m_GameObject.m_Name : m_Name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.m_GameObject != null)
					component.m_GameObject.m_Name = value;
				else
					m_Name = value;
			}
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, new KeyValuePair<Vector3, Quaternion>(position, rotation)); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Deep copy: a GameObject (or a component's GameObject) with its children and components;
		// references into the original's hierarchy point into the copy's. The copy awakes when
		// it is active in the hierarchy.
		static Object Clone(Object original, KeyValuePair<Vector3, Quaternion>? pose)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			GameObject root = CloneTree(source, null, map);
			root.m_Name = source.m_Name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Object)pair.Key, (Object)pair.Value, map);
			Transform transform = root.m_Transform;
			transform.m_LocalPosition = pose.HasValue ? pose.Value.Key : source.m_Transform.position;
			transform.m_LocalRotation = pose.HasValue ? pose.Value.Value : source.m_Transform.rotation;
			root.SetActive(source.m_Active);
			return (Object)map[original];
		}

		// Builds the copy of go (inactive while it is built) under parent.
		static GameObject CloneTree(GameObject go, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(go.m_Name, false);
			map[go] = copy;
			if (parent != null)
				copy.m_Transform.SetParent(parent, false);
			if (go.m_Transform is RectTransform)
				copy.AddComponentInternal(typeof(RectTransform));
			copy.m_Transform.CopyFrom(go.m_Transform);
			map[go.m_Transform] = copy.m_Transform;
			foreach (Component component in go.m_Components)
				if (!(component is Transform))
					map[component] = copy.AddComponentInternal(component.GetType());
			foreach (Transform child in go.m_Transform.m_Children)
				CloneTree(child.m_GameObject, copy.m_Transform, map);
			if (parent != null)
				copy.m_Active = go.m_Active;
			return copy;
		}

		// Copies what Unity copies: the fields of the engine's own types (their native state; not
		// [NonSerialized] ones, nor delegates without [SerializeField]: runtime listeners), and the
		// serialized fields of script types.
		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (type == typeof(Object) || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
					continue;
				bool engineType = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType ? field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsDefined(typeof(SerializeField), false) : !IsSerialized(field))
						continue;
					field.SetValue(target, CopyValue(field.GetValue(source), map));
				}
			}
			Object obj = target as Object;
			if (obj != null && !(obj is Component))
				obj.m_Name = ((Object)source).m_Name;
		}

		// Unity serializes public or [SerializeField] fields that are not static, readonly or
		// [NonSerialized], of a type it can serialize.
		static bool IsSerialized(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
				&& (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
				&& IsSerializableType(field.FieldType, true);
		}

		static bool IsSerializableType(Type type, bool allowCollection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
				return true;
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
				&& type.Assembly != typeof(object).Assembly && !(type.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Delegate || value is Type)
				return value;
			Object obj = value as Object;
			if (obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			object copied;
			if (!type.IsValueType && map.TryGetValue(value, out copied))
				return copied;
			Array array = value as Array;
			if (array != null)
			{
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = arrayCopy;
				for (int i = 0; i < array.Length; i++)
					arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
				return arrayCopy;
			}
			if ((value is IList || value is IDictionary) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object collection = Activator.CreateInstance(type);
				map[value] = collection;
				if (value is IList)
					foreach (object item in (IList)value)
						((IList)collection).Add(CopyValue(item, map));
				else
					foreach (DictionaryEntry entry in (IDictionary)value)
						((IDictionary)collection).Add(entry.Key, CopyValue(entry.Value, map));
				return collection;
			}
			if (type.Assembly != typeof(Object).Assembly && !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? "").StartsWith("System"))
				return value;
			object instance = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
			if (!type.IsValueType)
			{
				ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (constructor != null)
					instance = constructor.Invoke(null);
				map[value] = instance;
			}
			CopyFields(value, instance, map);
			return instance;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null))
				s_PendingDestroys.Add(obj);
		}

		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

		internal static void RunPendingDestroys()
		{
			Object[] pending = s_PendingDestroys.ToArray();
			s_PendingDestroys.Clear();
			foreach (Object obj in pending)
				DestroyNow(obj);
		}

		internal static void ClearPendingDestroys() { s_PendingDestroys.Clear(); }

		// OnDisable then OnDestroy for every behaviour of the object (of its whole subtree for
		// a GameObject); then it counts as null.
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject member in tree)
					foreach (Component c in member.m_Components.ToArray())
						if (c is MonoBehaviour)
							((MonoBehaviour)c).Deactivate(true);
				foreach (GameObject member in tree)
					foreach (Component c in member.m_Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken)
							((MonoBehaviour)c).SendMessageInternal("OnDestroy");
				Transform parent = go.m_Transform.m_Parent;
				if (parent != null)
					parent.m_Children.Remove(go.m_Transform);
				foreach (GameObject member in tree)
				{
					foreach (Component c in member.m_Components)
						Forget(c);
					member.m_Destroyed = true;
					GameObject.s_All.Remove(member);
				}
			}
			else if (component != null)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					behaviour.Deactivate(true);
					if (behaviour.m_Awoken)
						behaviour.SendMessageInternal("OnDestroy");
				}
				component.m_GameObject.m_Components.Remove(component);
				Forget(component);
			}
			else
				obj.m_Destroyed = true;
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectTree(child.m_GameObject, tree);
		}

		static void Forget(Component component)
		{
			component.m_Destroyed = true;
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				behaviour.StopAllCoroutines();
				behaviour.CancelInvoke();
				MonoBehaviour.s_All.Remove(behaviour);
			}
		}

		// Marks the object's root GameObject to outlive scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
			if (go != null)
				go.m_Transform.root.m_GameObject.m_DontDestroyOnLoad = true;
		}

		// The first component of that type on an active object (one whose Awake runs right now
		// counts).
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>
		/// Only components are searched here, so asking for GameObject always gives null, unlike
		/// Unity, which also finds active GameObjects.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in GameObject.s_All)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component component in go.m_Components)
					if (type.IsInstanceOfType(component))
						return component;
			}
			return null;
		}


		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.m_Destroyed; }
		/// <summary>
		/// Two different destroyed objects give false here, unlike Unity's Equals, which like ==
		/// counts both as null and gives true.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other) || other == null && m_Destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}
}
