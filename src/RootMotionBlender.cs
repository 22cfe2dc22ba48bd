/*
 * State machine behaviour that turns the Animator's root motion on or off when its state is
 * entered. The exit callback does nothing, so the setting persists after the state ends.
 */
using UnityEngine;

public class RootMotionBlender : StateMachineBehaviour 
{
	public bool useRootMotion = false;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.applyRootMotion = useRootMotion;
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
