// Plain stand-in for part of the Unity engine: Animator, AnimatorStateInfo and
// StateMachineBehaviour. There is no animation data and no blending: one layer, and a state is
// entered at once.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Play(state) enters that state; SetTrigger(name) moves to the state of that name (the trigger
	/// is consumed by the move, so ResetTrigger has nothing left to clear). Parameters are kept.
	/// Rebind returns to no state. Behaviours added with AddBehaviour sit on a named state, as
	/// Unity attaches them to a state or sub-state machine: entering that state calls their
	/// OnStateMachineEnter.
	/// </summary>
	public class Animator : Behaviour
	{
		public Avatar avatar;

		string currentState;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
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

		public void Play(string stateName, int layer = -1)
		{
			EnterState(stateName);
		}

		public void SetTrigger(string name)
		{
			EnterState(name);
		}

		/// <summary>A trigger is consumed at once by SetTrigger, so none is ever left set.</summary>
		public void ResetTrigger(string name) { }

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool value; return bools.TryGetValue(name, out value) && value; }
		public void SetInteger(string name, int value) { integers[name] = value; }
		public int GetInteger(string name) { int value; return integers.TryGetValue(name, out value) ? value : 0; }

		/// <summary>Returns to no state; parameters are kept.</summary>
		public void Rebind()
		{
			currentState = null;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(currentState);
		}

		void EnterState(string stateName)
		{
			currentState = stateName;
			foreach (KeyValuePair<string, StateMachineBehaviour> entry in behaviours.ToArray())
			{
				if (entry.Key == stateName)
				{
					entry.Value.OnStateMachineEnter(this, StringToHash(stateName));
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;

		public AnimatorStateInfo(string stateName)
		{
			this.stateName = stateName;
		}

		public bool IsName(string name) { return stateName != null && stateName == name; }
	}

	/// <summary>Script on an animator state; see Animator.AddBehaviour.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}
}
