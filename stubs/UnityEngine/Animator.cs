// Plain stand-in for part of the Unity engine: Animator, AnimatorStateInfo and
// StateMachineBehaviour. There is no animation data and no blending: one layer, and a state is
// entered at once.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Play(state) enters that state; SetTrigger(name) moves to the state of that name (the trigger
	/// is consumed by the move, so ResetTrigger has nothing left to clear). Parameters are kept.
	/// Each state lasts stateLength seconds (1 by default): its normalizedTime grows by
	/// Time.deltaTime * speed / stateLength while the animator is enabled, and reaches 1 when one
	/// run of the state is over. Rebind returns to no state. Behaviours added with AddBehaviour
	/// sit on a named state, as Unity attaches them to a state or sub-state machine: entering that
	/// state calls their OnStateMachineEnter and OnStateEnter, leaving it OnStateExit and
	/// OnStateMachineExit.
	/// </summary>
	public class Animator : Behaviour
	{
		public Avatar avatar;
		public float speed = 1f;
		/// <summary>Seconds one run of any state takes (stand-in: there are no clips).</summary>
		public float stateLength = 1f;

		string currentState;
		float stateTime;
		float sampledAt;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		readonly List<KeyValuePair<string, StateMachineBehaviour>> behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();

		/// <summary>A stable hash of the name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name ?? "")
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)hash;
		}

		/// <summary>Stand-in host API: puts a behaviour on the state (or sub-state machine) of that name.</summary>
		public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(stateName, behaviour));
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (KeyValuePair<string, StateMachineBehaviour> entry in behaviours)
			{
				if (entry.Value is T)
				{
					return (T)entry.Value;
				}
			}
			return null;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			EnterState(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * stateLength);
		}

		public void SetTrigger(string name)
		{
			EnterState(name, 0f);
		}

		/// <summary>A trigger is consumed at once by SetTrigger, so none is ever left set.</summary>
		public void ResetTrigger(string name) { }

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool value; return bools.TryGetValue(name, out value) && value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float value; return floats.TryGetValue(name, out value) ? value : 0f; }
		public void SetInteger(string name, int value) { integers[name] = value; }
		public int GetInteger(string name) { int value; return integers.TryGetValue(name, out value) ? value : 0; }

		/// <summary>Returns to no state; parameters are kept.</summary>
		public void Rebind()
		{
			ExitState();
			currentState = null;
			stateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sample();
			return new AnimatorStateInfo(currentState, stateTime / stateLength, stateLength);
		}

		void Sample()
		{
			if (enabled && gameObject.activeInHierarchy)
			{
				stateTime += (Time.time - sampledAt) * speed;
			}
			sampledAt = Time.time;
		}

		void EnterState(string stateName, float time)
		{
			ExitState();
			currentState = stateName;
			stateTime = time;
			sampledAt = Time.time;
			foreach (KeyValuePair<string, StateMachineBehaviour> entry in behaviours.ToArray())
			{
				if (entry.Key == stateName)
				{
					entry.Value.OnStateMachineEnter(this, StringToHash(stateName));
					entry.Value.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
				}
			}
		}

		void ExitState()
		{
			if (currentState == null)
			{
				return;
			}
			foreach (KeyValuePair<string, StateMachineBehaviour> entry in behaviours.ToArray())
			{
				if (entry.Key == currentState)
				{
					entry.Value.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
					entry.Value.OnStateMachineExit(this, StringToHash(currentState));
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;

		public AnimatorStateInfo(string stateName, float normalizedTime, float length)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		/// <summary>Whole runs done plus the fraction of the current one.</summary>
		public float normalizedTime { get; }
		public float length { get; }

		public bool IsName(string name) { return stateName != null && stateName == name; }
	}

	/// <summary>Script on an animator state; see Animator.AddBehaviour.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}
}
