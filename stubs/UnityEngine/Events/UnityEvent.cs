// Plain stand-in for part of the Unity engine: UnityEvent, UnityEvent<T0>, UnityAction and the
// inspector-wired (persistent) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2
	}

	/// <summary>
	/// One inspector-wired listener: a method of a target object, by name. A method taking the
	/// event's argument gets it; a method taking nothing is called without it. A listener given as
	/// a delegate whose target is not an engine object (a lambda) is kept as that delegate.
	/// </summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;
		internal Delegate call;

		internal void Invoke(object[] args)
		{
			if (callState == UnityEventCallState.Off)
			{
				return;
			}
			if (call != null)
			{
				call.DynamicInvoke(args);
				return;
			}
			// A destroyed or missing target is skipped, as in Unity.
			if (target == null || methodName == null)
			{
				return;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (MethodInfo method in target.GetType().GetMethods(flags))
			{
				if (method.Name != methodName)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				if (args.Length == 1 && parameters.Length == 1 && (args[0] == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(args[0])))
				{
					method.Invoke(target, args);
					return;
				}
			}
			MethodInfo noArguments = target.GetType().GetMethod(methodName, flags, null, Type.EmptyTypes, null);
			if (noArguments != null)
			{
				noArguments.Invoke(target, null);
			}
		}
	}

	/// <summary>
	/// Invoke calls the persistent listeners first, in order, then the runtime ones (AddListener).
	/// Runtime listeners are not copied by Instantiate; persistent ones are, with targets inside
	/// the copied hierarchy pointing into the copy.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void SetPersistentListenerState(int index, UnityEventCallState state)
		{
			persistentCalls[index].callState = state;
		}

		/// <summary>Stand-in host API: wires methodName of target as the inspector does.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			PersistentCall persistent = new PersistentCall();
			persistent.target = target;
			persistent.methodName = methodName;
			persistentCalls.Add(persistent);
		}

		protected void AddPersistentDelegate(Delegate call)
		{
			Object target = call.Target as Object;
			if (target != null)
			{
				AddPersistentListener(target, call.Method.Name);
				return;
			}
			PersistentCall persistent = new PersistentCall();
			persistent.call = call;
			persistentCalls.Add(persistent);
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall persistent in persistentCalls.ToArray())
			{
				persistent.Invoke(args);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		UnityAction listeners;

		public void AddListener(UnityAction call) { listeners += call; }

		/// <summary>Stand-in host API: a persistent listener given as a delegate.</summary>
		public void AddPersistentListener(UnityAction call) { AddPersistentDelegate(call); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			UnityAction runtime = listeners;
			if (runtime != null)
			{
				runtime();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		UnityAction<T0> listeners;

		public void AddListener(UnityAction<T0> call) { listeners += call; }

		/// <summary>Stand-in host API: a persistent listener given as a delegate.</summary>
		public void AddPersistentListener(UnityAction<T0> call) { AddPersistentDelegate(call); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			UnityAction<T0> runtime = listeners;
			if (runtime != null)
			{
				runtime(arg0);
			}
		}
	}
}
