using UnityEngine;

/// <summary>
/// Forwards calls to the assigned Animator, so animator must be set before any call.
/// </summary>
public class MotionAnimator : MonoBehaviour {

	public Animator animator;

	//Proxy function to animator

	public void CrossFade( string stateName, float transitionDuration)
	{

		animator.CrossFade(stateName, transitionDuration);
	}

	/// <summary>
	/// Creates a transition between the current state and a state with a matching name.
	/// </summary>
	/// <param name="stateName">State name.</param>
	/// <param name="transitionDuration">Transition duration.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="normalizeTime">Normalize time.</param>
	public void CrossFade( string stateName, float transitionDuration, int layer, float normalizeTime)
	{

		animator.CrossFade(stateName, transitionDuration, layer, normalizeTime);
	}

	/// <summary>
	/// The overloads without a layer argument use layer 0, the base layer.
	/// </summary>
	public void CrossFade( string stateName, float transitionDuration, float normalizeTime)
	{

		animator.CrossFade(stateName, transitionDuration, 0, normalizeTime);
	}

	public void CrossFade( int stateNameHash, float transitionDuration, int layer, float normalizeTime)
	{

		animator.CrossFade(stateNameHash, transitionDuration, layer, normalizeTime);
	}

	/// <summary>
	/// Creates a transition between the current state and a state with a matching name.
	/// </summary>
	/// <param name="stateNameHash">State name hash.</param>
	/// <param name="transitionDuration">Transition duration.</param>
	/// <param name="normalizeTime">Normalized time.</param>
	public void CrossFade( int stateNameHash, float transitionDuration, float normalizeTime)
	{

		animator.CrossFade(stateNameHash, transitionDuration, 0, normalizeTime);
	}

	/// <summary>
	/// Plays a state with a matching name.
	/// </summary>
	/// <param name="stateName">State name.</param>
	public void Play( string stateName)
	{
		animator.Play(stateName);
	}

	/// <summary>
	/// Plays a state with a matching name.
	/// </summary>
	/// <param name="stateName">State name.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="normalizedTime">Normalized time.</param>
	public void Play( string stateName, int layer, float normalizedTime)
	{
		animator.Play(stateName, layer, normalizedTime);
	}

	/// <summary>
	/// Plays a state with a matching name.
	/// </summary>
	/// <param name="stateNameHash">State name hash.</param>
	public void Play( int stateNameHash)
	{
		animator.Play(stateNameHash);
	}

	/// <summary>
	/// Plays a state with a matching name.
	/// </summary>
	/// <param name="stateNameHash">State name hash.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="normalizedTime">Normalized time.</param>
	public void Play( int stateNameHash, int layer, float normalizedTime)
	{
		animator.Play(stateNameHash, layer, normalizedTime);
	}

	public void ApplyRootMotion(bool apply)
	{
		animator.applyRootMotion = apply;
	}

	/// <summary>
	/// Unity stops applying root motion on its own when a script defines this callback. The
	/// transform is therefore moved only by code that reads DeltaPosition.
	/// </summary>
	void OnAnimatorMove() 
	{
	}

	//This is the delta position used to move character.
	public Vector3 DeltaPosition()
	{
		// This is the root motion delta of the last animator evaluation.
		return animator.deltaPosition;
	}
}
