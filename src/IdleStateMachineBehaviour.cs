/*
 * On entering the state machine, picks the idle animation index: 8 when the stick holds the ball,
 * 9 for a concentrated goal-role stick, and otherwise a random index below states.Length.
 */
using System;
using UnityEngine;

public class IdleStateMachineBehaviour : StateMachineBehaviour
{
	public string parameterName;

	public int[] states;

	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		Stick stick = animator.GetComponent<Stick>();
		if (stick != null && stick.holdingBall)
		{
			animator.SetInteger(this.parameterName, 8);
		}
		else if (stick != null && stick.role == Game.Role.Goal && stick.IsConcentrated())
		{
			animator.SetInteger(this.parameterName, 9);
		}
		else
		{
			animator.SetInteger(this.parameterName, UnityEngine.Random.Range(0, this.states.Length));
		}
	}
}
