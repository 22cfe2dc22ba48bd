using UnityEngine;

/*  
    This script is all the rules for an Ability. If you want to write an ability
    you will need to extend this class and implement its rules by overriding
    the virtual methods below.
*/

public class Ability : MonoBehaviour {
    
    //Player objects
    protected PlayerController playerController;
    protected MotionController motionController;
    protected CharacterController controller;
    protected Transform myTransform;
    protected Transform cameraTransform;
    protected CameraRig cameraRig;
    protected Transform camPivot;
    protected PlayerInventory playerInventory;

    //Animator layer the full body abilities (Combat, Death, Dodge) play on
    protected int anim_MotionLayer = (int)MotionController.CharacterLayer.FullBody;
    
    //Ability action variables
    private bool hasInit = false;
    private bool active = false;
    private bool isDisabled = false;
    
    public bool abilityActive{
        get{return active;}
    }
    
    private void Awake(){
        this.active = false;
    }

    // Do NOT Override
    private void FixedUpdate () {
        // Disabling only pauses the per-frame hooks. The active state stays as it was.
        if(!active || !hasInit || isDisabled)
            return;
        
        FixedUpdateAbility();
    }
    
    // Do NOT Override
    private void Update () {

        // if the ability is not activated
        if(!active || !hasInit) {

            // if the ability is not activated, however, the initialization of this ability has finished
            // then we check if this ability can be activated
            if(!active && hasInit)
                AbilityChecker();

            // return here since the ability will not be activated
            return;
        }
        if(isDisabled)
            return;
        
        UpdateAbility();
    }
    
    // Do NOT Override
    private void LateUpdate () {
        
        if(!active || !hasInit || isDisabled)
            return;

        LateUpdateAbility();
    }
    
    //This function showcases when Override is used.
    //You get to impliment this funciton - To check if the Ability is active
    public virtual bool AbilityCheck () {
        return false;
    }
    
    public void SetActive (bool value) {
        
        // we turn OFF the ability
        if( !value ) {
            
            // If it's active and we turn it off
            if( abilityActive )
                AbilityDisabled();
            
            // active is cleared after AbilityDisabled, so that hook still sees the ability as
            // active. The hook runs only when the ability was active before.
            active = value;
        }
        // we turn ON the ability 
        else if ( value ) {
            
            // active is set before AbilityEnabled, so that hook sees it as active. The hook runs
            // again even if the ability was already on.
            active = value;
            AbilityEnabled();
        }
    }
    
    // Gets all the required objects needed from PC and MC
    public void Initialize (PlayerController _controller, MotionController _motion, 
                            PlayerInventory _playerInventory) 
    {
        // Initialization happens only once. A second call logs an error and keeps the first
        // references.
        if(hasInit){
            Debug.LogError("Has already been Initialized");
            return;
        }
        
            playerController = _controller;
            controller = playerController.characterController;
            motionController = _motion;
            myTransform = _controller.myTransform;
            // This expects the rig's first child to be the camera pivot, with the camera as the
            // pivot's first child.
            cameraTransform = CameraRig.GetInstance().transform.GetChild(0).GetChild(0);
            cameraRig = CameraRig.GetInstance();
            playerInventory = _playerInventory;
            
            camPivot = CameraRig.GetInstance().transform.GetChild(0);
        
        //All values have been set so hasInit, and no Ability is active.
        hasInit = true;
        // Every ability starts inactive until SetActive(true) is called.
        active = false;
        
        // Init runs last, so overrides can use every reference set above.
        Init();
    }
    
    /*
     *  ONLY OVERRIDE these methods and functions if you are creation a Ability.
     */
    
    protected virtual void Init () {}
    
    protected virtual void FixedUpdateAbility () {}
    
    protected virtual void UpdateAbility() {}
    
    protected virtual void LateUpdateAbility() {}
    
    protected virtual void AbilityChecker() {}
    
    public void Disable(bool disable){
        this.isDisabled = disable;
    }
    
    public virtual void ResetAbility(bool isOwner){}

    // Called when it the ability is enabled
    protected virtual void AbilityEnabled() { }

    // Called when it the ability is disabled
    protected virtual void AbilityDisabled() { }
    
    
    /*  
     *  Camera functions
     */

    /// <summary>
    /// Sets the camera offset
    /// </summary>
    /// <param name="_offset">The new camera offset.</param>
    protected void SetCameraOffset(Vector3 _offset) {
        
        // cameraRig is set only in Initialize, so the camera helpers need Initialize to have run
        // first.
        cameraRig.SetCameraOffset(_offset);
    }
   

    
    /// <summary>
    /// Sets the camera update frame
    /// </summary>
    protected void SetCameraFrame(CameraRig.UpdateFrame _frame) {
        
        cameraRig.SetUpdateFrame(_frame);
    }
    
    /// <summary>
    /// Sets the camera target object
    /// </summary>
    /// <param name="_target">THe new target object to look at</param>
    protected void SetCameraTarget(Transform _target) {
        
        cameraRig.SetTargetTransform(_target);

    }
  
}
