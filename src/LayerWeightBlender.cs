/*
 * State machine behaviour that sets its layer's weight to the configured value whenever its state
 * is entered. The exit callback does nothing, so the weight stays until another state changes it.
 */
using UnityEngine;

public class LayerWeightBlender : StateMachineBehaviour 
{
	// The weight to set on the state enter
	public float weight = 1f;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetLayerWeight(layerIndex, weight);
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
