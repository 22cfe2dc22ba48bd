/*
 * Wraps the character's Animator and CharacterController. Initialize caches both components and
 * builds a LayerMatch. Update, OnAnimatorMove and OnAnimatorIK do nothing until it has run, and
 * the other methods use the cached animator directly, so Initialize must be called first. Update
 * advances LayerMatch's layer-weight ramp, OnAnimatorMove turns root motion into
 * CharacterController movement during locomotion, and UseHand_IK ramps ikWeight in a coroutine
 * whose value OnAnimatorIK applies to the left hand on each IK pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Controller for Animator and player Motion Speed.
/// </summary>
public class MotionController : MonoBehaviour {
	
	private Animator animator;  
	private Vector3 playerVelocity;
	private CharacterController controller;
	private PlayerController playerController;
    /// <summary>
    /// Holds the single layer-weight ramp, built in Initialize.
    /// </summary>
    private LayerMatch layerMatch;
    [Space]
    public float velocityMultiplier = 0.7f;

    private bool enableIK = false;

    private bool isInitialized = false;

    public Transform leftHandHolder;

    public enum MecanimAttribute {
        forwardAmount,
        fwdAmount,
        turnAmount,
        Horizontal,
        Vertical,
        Tired,
        Aiming,
        Crouch,
        WeaponIndex
    
    }

    public enum CharacterLayer {

        BaseLayer,
        FullBody,
        RightArm,
        LeftArm,
        Arm,
        ArmAdditive,
        RightArmAdditive
    }

    /// <summary>
    /// Stores layer index 7 as an enum value, which must be cast to int for SetLayerWeight.
    /// </summary>
    public enum ExtraLayers { IK = 7 }

    public void Initialize(PlayerController _playerController)
    {
        playerController = _playerController;
        animator = GetComponent<Animator>();
        controller = GetComponent<CharacterController>();
        layerMatch = new LayerMatch(animator);

        isInitialized = true;
    }

    public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
    {
        
        animator.MatchTarget(matchPosition,matchRotation,targetBodyPart,weightMask,startNormalizedTime,targetNormalizedTime);

    }

    /*
     * returns the current Status of the State Machine.
     * 
     * either we are in a Transitioning State or immediate State
     */
    public bool isInTransition(int layer) {
        return animator.IsInTransition(layer);
    }

    public int getCurrentAnimHash(int index)
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(index);
        // shortNameHash is the hash of the bare state name, so it equals Animator.StringToHash of
        // the names held in PlayerMecanimHash.
        return stateInfo.shortNameHash;
    }

    public AnimatorStateInfo getBaseStateInfo()
    {
        return animator.GetCurrentAnimatorStateInfo(0);
    }

    public AnimatorStateInfo getBaseStateInfo(int Layer)
    {
        return animator.GetCurrentAnimatorStateInfo(Layer);
    }

    public Transform getBoneTransform(HumanBodyBones bone)
    { 
        return animator.GetBoneTransform(bone);    
    }

    /// <summary>
    /// Values arrive boxed in _att and are unboxed with exact-type casts, so a float parameter must
    /// be passed as a float. SetAttribute(MecanimAttribute.Tired, 1f, 0.1f) works, while passing
    /// the int 1 throws InvalidCastException.
    /// </summary>
    public void SetAttribute(MecanimAttribute att, params object[] _att) {

        switch (att) { 
        
            case MecanimAttribute.forwardAmount:
                {
                    // Only forwardAmount also accepts a single value, which it sets at once. With
                    // a second value, that value is the damp time, and the Animator eases toward
                    // the target across calls using Time.deltaTime.
                    if (_att.Length > 1)
                    {
                        animator.SetFloat("forwardAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                    }
                    else {
                        animator.SetFloat("forwardAmount", (float)_att[0]);
                        
                    }
                    break;
                }
            case MecanimAttribute.fwdAmount:
                {
                    // This and the other float cases below read both _att[0] and _att[1], so they
                    // need a value and a damp time.
                    animator.SetFloat("fwdAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                    break;
                }
            case MecanimAttribute.turnAmount:
                {
                    animator.SetFloat("turnAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                    break;
                }
            case MecanimAttribute.Vertical:
                {
                    animator.SetFloat("Vertical", (float)_att[0], (float)_att[1], Time.deltaTime);
                    break;
                }
            case MecanimAttribute.Horizontal:
                {
                    animator.SetFloat("Horizontal", (float)_att[0], (float)_att[1], Time.deltaTime);
                    break;
                }
            case MecanimAttribute.Tired:
                {
                    animator.SetFloat("Tired", (float)_att[0], (float)_att[1], Time.deltaTime);
                    break;
                }
            case MecanimAttribute.Aiming:
                {
                    // The bool and integer cases read only _att[0].
                    animator.SetBool("Aiming", (bool)_att[0]);
                    break;
                }
            case MecanimAttribute.Crouch:
                {
                    animator.SetBool("Crouch", (bool)_att[0]);
                    break;
                }
            case MecanimAttribute.WeaponIndex:
                {
                    animator.SetInteger("WeaponIdex", (int)_att[0]);
                    break;
                }

        }
    }

    public void ResetALL()
    {
		// Returns the movement floats and bools to rest and clears a pending Stop; Tired and the
		// weapon index keep their values.
		animator.SetFloat("forwardAmount",0f);
        animator.SetFloat("turnAmount", 0f);
        animator.SetFloat("Vertical", 0f);
        animator.SetFloat("Horizontal", 0f);
        animator.SetFloat("fwdAmount", 0f);
        animator.SetBool("Aiming", false);
        animator.SetBool("Crouch", false);
        animator.ResetTrigger("Stop");
    }

    public void StopMovement(float forwardAmount)
    {
        // Set without damping, so the blend jumps to forwardAmount in the same frame the Stop
        // trigger fires.
        animator.SetFloat("fwdAmount", forwardAmount);
        animator.SetTrigger("Stop");
	}
	
	public void ResetStop() {
		// An Animator trigger stays set until a transition consumes it, so clearing it here keeps
		// a leftover Stop from firing a later transition.
		animator.ResetTrigger("Stop");
	}

	//Animator Layer control

    public void SetLayerWeight(int layer, float weight, float _dampTime = 0) {
        
        // A damp time of 0 sets the weight at once and cancels any running ramp. Otherwise the
        // ramp in LayerMatch.Update moves the weight by _dampTime per second until it reaches weight.
        if (_dampTime == 0)
        {
            layerMatch.SetLayer(layer, weight);
            
        }
        else {
            layerMatch.MatchLayer(layer, weight, _dampTime);
        }

    }

    /// <summary>
    /// Runs one ramp at a time. A new MatchLayer call replaces the layer and target, leaving the
    /// previous layer at whatever weight it had reached.
    /// </summary>
    public class LayerMatch {

        private bool matchLayerWeight;
        private float dampTime;
        private int matchLayer;
        private float weight;
        private float targetWeight;
        private Animator animator;

        public LayerMatch ( Animator anim)
        {
            this.animator = anim;

        }

        public void SetLayer(int layer, float weight ) {

            // Any direct set ends a running ramp, even one on another layer.
            matchLayerWeight = false;
            animator.SetLayerWeight(layer, weight);

        }
        public void MatchLayer(int layer, float weight, float smoothTime) {
            
            matchLayer = layer;
            targetWeight = weight;
            dampTime = smoothTime;
            matchLayerWeight = true;
        }

        /// <summary>
        /// Called from MotionController.Update once per frame. For example, weight 0.2, target 1,
        /// dampTime 4 and deltaTime 0.02 give 0.28 this frame.
        /// </summary>
        public void Update() {

            if (!matchLayerWeight)
            {
                return;
            }

            //Adding to our the 3 weight to give a smoother transition.

            weight = animator.GetLayerWeight(matchLayer);
            // dampTime is a rate in weight per second, not a duration. At 4, a layer goes from 0
            // to full weight in 0.25 s, and the clamp ends the ramp at the target weight.
            weight = weight < targetWeight ? Mathf.Min(weight + Time.deltaTime * dampTime, targetWeight) : Mathf.Max(weight - Time.deltaTime * dampTime, targetWeight);

            animator.SetLayerWeight(matchLayer, weight);

            // An exact comparison works here because the Min or Max clamp lands on targetWeight
            // itself.
            if (weight == targetWeight)
            {
                matchLayerWeight = false;
            }

        }
    }

    void Start () {     
		
	}

    void Update() {

        if (!isInitialized)
            return;

        layerMatch.Update();

    }
 
    /// <summary>
    /// With this callback present, Unity does not apply root motion by itself, so the branches
    /// below decide how the character moves.
    /// </summary>
    void OnAnimatorMove()
    {


        if (!animator || !isInitialized)
            return;

        if (animator.applyRootMotion) {

            // Without a current ability, no root motion is applied this frame.
            if (playerController.currentAbility == null)
                return;

            // This is an exact type match, so a subclass of LocomotiveAbility takes the built-in
            // branch.
            if (playerController.currentAbility.GetType() == typeof(LocomotiveAbility))
            {
                // Turns this frame's animated displacement into a speed. A 0.05 m step over 0.02
                // s, times 0.7, gives 1.75 m/s.
                playerVelocity = (animator.deltaPosition * velocityMultiplier) / Time.deltaTime;
                playerVelocity.y -= 1f;
                controller.SimpleMove(playerVelocity);
            }
            else {

                // Other abilities move the transform by the animation's own root motion.
                animator.ApplyBuiltinRootMotion();
            }
           
        }
    }

    public bool usingRootMotion() {

        return animator.applyRootMotion;
    }

    public void applyRootMotion(bool apply) {

        animator.applyRootMotion = apply;
    
    }

#region Animator

    public void crossFade( string stateName,float transitionDuration) {

        animator.CrossFade(stateName, transitionDuration, 0);
    }
    public void crossFade(string stateName, float transitionDuration, int layer)
    {

        animator.CrossFade(stateName, transitionDuration, layer);
    }

    /// <summary>
    /// Overloads differ by the type of the third argument. crossFade(hash, 0.2f, 1) picks the
    /// int-layer version, while crossFade(hash, 0.2f, 0.5f) starts layer 0 halfway through the
    /// state.
    /// </summary>
    public void crossFade(int stateName, float transitionDuration, float normalizedTime)
    {

        animator.CrossFade(stateName, transitionDuration, 0,normalizedTime);
    }

    public void crossFade(int stateName, float transitionDuration, int layer,float normalizedTime)
    {

        animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
    }
    public void crossFade(int stateName, float transitionDuration, int layer)
    {

        animator.CrossFade(stateName, transitionDuration, layer);
    }
    public void crossFade(int stateName, float transitionDuration)
    {

        animator.CrossFade(stateName, transitionDuration, 0);
    }
#endregion


    #region IK
    //IK Holder For Left Hand.
    public void setLeftHandHolder(Transform _holder) {
        leftHandHolder = _holder;
    }

    /// <summary>
    /// When hard is true, ikWeight is set at once. Otherwise MatchIK is stopped and restarted by
    /// name, so only one ramp runs toward matchIkWeight.
    /// </summary>
    public void UseHand_IK(bool enable , bool hard = false) {

        useIk = enable;
        enableIK = enable;
        /*
         * This weights define the multiplier for IK effect. 1f brings a full IK effect 
         * while 0f will not have any IK effect.
         */
        matchIkWeight = enable ? 1: 0;


        if (hard)
        {
            ikWeight = matchIkWeight;
        }
        else {
            StopCoroutine("MatchIK");
            StartCoroutine("MatchIK");
        }
    }

    
    /// <summary>
    /// Unity calls this only for layers with IK Pass enabled. The weight is written on every pass,
    /// but the target follows leftHandHolder only when one is set.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        if (!isInitialized)
            return;

        if (animator)
        {

            //set the weight for IK targets
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);

            if (leftHandHolder != null)
            {
                //setting the position of the Target
                animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandHolder.position);
                animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandHolder.rotation);
            }
        }
 	}
    #endregion

    #region Matching IK
    //ikSyncSpeed this value manages how quickly the IK Toggles from weight 0 to 1 and vice versa.
    public float ikSyncSpeed;

    //this the the constant weight for IK controll we want to achive in the motion
    //simple lerping between current and target is used here.
    private float dampTime;
    /// <summary>
    /// Read by OnAnimatorIK as the left-hand IK position and rotation weight, from 0 to 1.
    /// </summary>
    public float ikWeight;
    /// <summary>
    /// Target of the MatchIK ramp, set to 1 or 0 by UseHand_IK.
    /// </summary>
    public float matchIkWeight;

    private bool matchLayerWeight;
    private int matchLayer;
    public bool useIk;
    /// <summary>
    /// Moves ikWeight by ikSyncSpeed per second and snaps it once within 0.1. With ikSyncSpeed 5
    /// and deltaTime 0.02 the step is 0.1, so the weight runs 0, 0.1 … 0.9, then 1. ikSyncSpeed
    /// must be above zero or the loop never ends.
    /// </summary>
    IEnumerator MatchIK()
    {
        //ramping up or down the required weight
        while (ikWeight != matchIkWeight)
        {

            ikWeight = (ikWeight - matchIkWeight) < 0f ? ikWeight + (ikSyncSpeed * Time.deltaTime) :
                                             ikWeight - (ikSyncSpeed * Time.deltaTime);

            ikWeight = RangeMatch(ikWeight, matchIkWeight, 0.1f);

            // Waits for the end of each frame, so ikWeight moves one step per frame.
            yield return new WaitForEndOfFrame();
        }

    }


    /// <summary>
    /// does a ranged of calculation to adjust the weight to reach the weight value
    /// instead of syncing the entire value over again.
    /// </summary>


    float RangeMatch(float curr, float final, float threashold) {

        // For example, curr 0.93 and final 1 differ by 0.07, so curr becomes 1.
        if (Mathf.Abs(final - curr) <= threashold)
            curr = final;

        return curr;
    
    }

    #endregion
}
