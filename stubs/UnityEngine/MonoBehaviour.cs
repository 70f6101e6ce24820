// Plain stand-in for part of the Unity engine: MonoBehaviour (messages found by name, Invoke,
// coroutines) and the yield instructions coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Every live MonoBehaviour, in creation order.
		internal static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invocations = new List<Invocation>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal bool m_Awoken;
		internal bool m_OnEnableSent;
		internal bool m_Started;

		// The method of that name and parameter count on the most derived type, public or not,
		// declared there or inherited; null when there is none.
		internal static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
		{
			string key = type.AssemblyQualifiedName + ":" + methodName + ":" + parameterCount;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (method.Name == methodName && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters)
					{
						found = method;
						break;
					}
			s_Methods[key] = found;
			return found;
		}

		// Calls the message when the behaviour has it; an exception it throws is logged and the
		// frame goes on.
		internal void SendMessageInternal(string methodName, params object[] args)
		{
			MethodInfo method = FindMethod(GetType(), methodName, args.Length);
			if (method == null)
				return;
			try
			{
				method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		// The object became active in the hierarchy, or the behaviour was enabled: Awake the
		// first time, then OnEnable when enabled.
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				SendMessageInternal("Awake");
				if (m_Destroyed || !m_GameObject.activeInHierarchy)
					return;
			}
			if (m_Enabled && !m_OnEnableSent)
			{
				m_OnEnableSent = true;
				SendMessageInternal("OnEnable");
			}
		}

		// The object left the active hierarchy (its coroutines stop), or the behaviour was
		// disabled (they go on).
		internal void Deactivate(bool stopCoroutines)
		{
			if (stopCoroutines)
				StopAllCoroutines();
			if (m_OnEnableSent)
			{
				m_OnEnableSent = false;
				SendMessageInternal("OnDisable");
			}
		}

		internal bool isRunning { get { return !m_Destroyed && m_Enabled && m_GameObject.activeInHierarchy; } }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			s_Invocations.Add(new Invocation { owner = this, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
		}
		public void CancelInvoke() { s_Invocations.RemoveAll(i => ReferenceEquals(i.owner, this)); }

		// Runs the invocations that are due; a repeating one is due again repeatRate later.
		internal static void RunInvocations()
		{
			foreach (Invocation invocation in s_Invocations.ToArray())
			{
				if (!s_Invocations.Contains(invocation) || Time.time < invocation.due)
					continue;
				if (invocation.owner.m_Destroyed)
				{
					s_Invocations.Remove(invocation);
					continue;
				}
				if (invocation.repeatRate > 0f)
					invocation.due += invocation.repeatRate;
				else
					s_Invocations.Remove(invocation);
				if (FindMethod(invocation.owner.GetType(), invocation.methodName, 0) == null)
					Debug.LogError("Trying to Invoke method: " + invocation.owner.GetType().Name + "." + invocation.methodName + " couldn't be called.");
				else
					invocation.owner.SendMessageInternal(invocation.methodName);
			}
		}

		// A coroutine runs at once up to its first yield; none starts on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!m_GameObject.activeInHierarchy || m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine);
			s_Coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(GetType(), methodName, 1 - (value == null ? 0 : 1));
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? new object[0] : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return StartCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
				if (coroutine.m_Owner == this)
					coroutine.Stop();
		}

		// Resumes every coroutine whose wait is over; those of inactive or destroyed behaviours stop.
		internal static void RunCoroutines()
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				if (coroutine.m_Finished)
					continue;
				if (coroutine.m_Owner.m_Destroyed || !coroutine.m_Owner.m_GameObject.activeInHierarchy)
					coroutine.Stop();
				else if (coroutine.IsReady())
					coroutine.Step();
			}
		}

	}

	internal sealed class Invocation
	{
		public MonoBehaviour owner;
		public string methodName;
		public float due;
		public float repeatRate;
	}

	public class YieldInstruction { }

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested until it ends)
	// and what the top one waits on.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Waiting;
		int m_WaitFrame;
		float m_WaitUntil;
		internal bool m_Finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Finished = true;
			m_Stack.Clear();
			MonoBehaviour.s_Coroutines.Remove(this);
		}

		internal bool IsReady()
		{
			if (Time.frameCount <= m_WaitFrame)
				return false;
			if (m_Waiting is WaitForSeconds)
				return Time.time >= m_WaitUntil;
			Coroutine other = m_Waiting as Coroutine;
			return other == null || other.m_Finished;
		}

		internal void Step()
		{
			while (!m_Finished)
			{
				if (m_Stack.Count == 0)
				{
					Stop();
					// Whoever waits on this coroutine goes on at once.
					foreach (Coroutine waiting in MonoBehaviour.s_Coroutines.ToArray())
						if (waiting.m_Waiting == this && !waiting.m_Finished && waiting.IsReady())
							waiting.Step();
					return;
				}
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Finished)
					return;
				if (!moved)
				{
					m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.m_Finished)
					continue;
				m_Waiting = current;
				m_WaitFrame = Time.frameCount;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
					m_WaitUntil = Time.time + seconds.m_Seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// A yield instruction a coroutine waits on while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
}
