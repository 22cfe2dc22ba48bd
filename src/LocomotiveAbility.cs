/*
 * Drives a player character's ground movement, turning, crouch, sprint, aim, hip fire, dodge and
 * falling from ControlFreak2 input, built on the Ability base hooks. Each UpdateAbility pass works
 * in a fixed order: it reads input into a character-local move direction, turns the body, and then
 * MovementCrontrol picks grounded or airborne handling. Unless root motion is in use, that step
 * then moves the CharacterController. Aim, fire, crouch and sprint share flags and three camera
 * offsets, so entering or leaving one state re-picks the animation, camera offset and speed
 * multiplier for the others. Changes are published through the nested LocomotiveEvents class, and
 * the spine is bent toward the camera's pitch from LateUpdateAbility.
 */
using System;
using UnityEngine;
using ControlFreak2;

public class LocomotiveAbility : Ability
{
    #region Public Variable

    public enum CharacterState
    {
        Stand,
        Crouch
    }


    /// <summary>
    /// Top speed in units per second. desiredVelocity scales a direction of at most length 1 by
    /// this value, so full input while walking gives 0.60 × 6.5 = 3.9 and sprinting gives 6.5.
    /// </summary>
    public float defaultSpeed = 6.5f;

    /// <summary>
    /// Only the y part is used. It is added to all three camera offsets on entering crouch and
    /// taken off on standing; for example, base y 1.6 with -0.5 here becomes 1.1 while crouched.
    /// </summary>
    [Space (5)]public Vector3 crouchOffset;


    public Vector3 baseCameraOffset;
    public Vector3 aimCameraOffset;
    public Vector3 fireCameraOffset;


    public CharacterState state = CharacterState.Stand;
    public float rotationSpeed = 300.0f;
    public float aimRotateSpeed = 10.0f;

    /// <summary>
    /// Seconds until EndDodge runs when the dodge starts while sprinting; dodgeTime is used
    /// otherwise.
    /// </summary>
    [Space (5)]public float sprintDodgeTime = .90f;
    public float dodgeTime = 1.05f;

    #endregion

    #region Private Variable

    private bool falling = false;
    private bool grounded = false;
    private bool aimInput;
    private bool fireInput;
    private bool sprintInput;

    private bool _isDead = false;
    private bool _isAiming = false;
    private bool isFiring = false;
    private bool sprinting;
    private bool wasDead = false;
    private bool inDodge = false;

    /// <summary>
    /// Scales the input vector in UpdateInput. Sub_MoveControl overwrites it on each grounded pass,
    /// so input always uses the previous pass's value, and this start value only holds until then.
    /// </summary>
    private float movementMultiplier = 0.714f;

    /// <summary>
    /// Stand or crouch as toggled by the Crouch button; SetCharacterState copies it into state only
    /// on grounded passes.
    /// </summary>
    private CharacterState inputState;
    private Vector3 moveDirection;
    /// <summary>
    /// Subtracted per second from moveDirection.y when root motion is off.
    /// </summary>
    private float gravity = 20.0f;
    private float dTime;
    private float m_TurnAmount;

    private float preVelocity;

    /// <summary>
    /// Vertical speed is clamped to no lower than minus this value; upward speed is capped at 10.
    /// </summary>
    public float terminalVelocity = 20.0f;
    /// <summary>
    /// Refreshed on every pass while fire is not held, so the hip-fire delay counts from the press.
    /// </summary>
    private float lastFireTime = 0.0f;
    /// <summary>
    /// Aim and fire input are ignored until this time; each landing sets it 0.2 s ahead.
    /// </summary>
    private float nextFireTime = 0.0f;
    /// <summary>
    /// Time of the last grounded move pass; the fall state can only start 0.3 s after it.
    /// </summary>
    private float nextFallTime;
    private float fallStartLevel;
    /// <summary>
    /// Degrees that SetSpine turns the spine around the character's right axis.
    /// </summary>
    public float vSpineAngle;


    public LocomotiveEvents locoEvents;

    private bool moveInputPressed;
    private bool jumping;
    private bool isCrouching;


    private Transform spine;
    private PlayerMecanimHash animationData;
    private MecanimHashHandler mecHash;

    private Vector3 m_desiredMovementDirection;

    #endregion

    #region Property

    /// <summary>
    /// Whole-number speed: set to 0 when aim or hip fire starts, otherwise the truncated horizontal
    /// speed, or (int)defaultSpeed while sprinting.
    /// </summary>
    public int moveSpeed { get; set; }

    public bool isAiming
    {
        get { return _isAiming; }
    }

    public bool isDead
    {
        get { return _isDead; }
    }

    public bool isSprint
    {
        get { return sprinting; }
    }

    #endregion

    /// <summary>
    /// The setter clamps to unit length, so (3,0,4) is stored as (0.6,0,0.8), while (0.3,0,0.4) is
    /// kept as it is.
    /// </summary>
    private Vector3 desiredMovementDirection
    {
        get { return m_desiredMovementDirection; }
        set
        {
            m_desiredMovementDirection = value;
            if (m_desiredMovementDirection.magnitude > 1f)
            {
                m_desiredMovementDirection = m_desiredMovementDirection.normalized;
            }
        }
    }

    /// <summary>
    /// Turns the character-local direction into world space with the character's rotation and
    /// scales it by defaultSpeed; zero input gives exactly zero.
    /// </summary>
    private Vector3 desiredVelocity
    {
        get
        {
            return m_desiredMovementDirection == Vector3.zero ? Vector3.zero : myTransform.rotation * m_desiredMovementDirection * defaultSpeed;
        }
    }

    #region AbilityOverride

    protected override void Init()
    {
        mecHash = MecanimHashHandler.GetInstance();
        locoEvents = new LocomotiveEvents();
        animationData = mecHash.playerHash;
        // SetSpine bends this bone, the first child of the humanoid Spine bone.
        spine = motionController.getBoneTransform(HumanBodyBones.Spine).GetChild(0);
        state = CharacterState.Stand;
        // Starting the fall timer now stops a start in mid-air from counting as a fall for the
        // first 0.3 s.
        nextFallTime = Time.time;
    }

    protected override void AbilityChecker()
    {
    }

    protected override void FixedUpdateAbility()
    {
    }

    /// <summary>
    /// The order matters: input sets the direction and turn amount that rotation and movement use
    /// in the same pass. While a dodge runs, root motion is switched on again on every pass.
    /// </summary>
    protected override void UpdateAbility()
    {
        UpdateInput();
        rotationController();
        MovementCrontrol();
        if (inDodge)
            motionController.applyRootMotion(true);
    }

    protected override void LateUpdateAbility()
    {
        SetSpine(vSpineAngle);
    }

    #endregion

    #region Motion

    /// <summary>
    /// Grounded passes run landing, crouch, aim, fire and move in that order, so a change in aim is
    /// already seen by fire handling and by the speed multiplier. Airborne passes only check
    /// whether a fall has begun.
    /// </summary>
    private void MovementCrontrol()
    {
        if (!_isDead)
        {
            if (isGrounded())
            {
                //actions when the player is on the ground
                Sub_LandControl();
                SetCharacterState(inputState);
                Sub_AimControl(aimInput);
                FireSubControl(fireInput);
                Sub_MoveControl();
            }
            else
            {
                //actions when the player has left the ground
                Sub_FallControl();
            }
        }
        else
        {
            // A dead character loses its horizontal speed but keeps its vertical speed, so gravity
            // still pulls it down.
            moveDirection = new Vector3(0, moveDirection.y, 0);
        }

        // The grounded state of the last frame.
        grounded = isGrounded ();

        // With root motion the animation moves the body, and this gravity and Move step is
        // skipped.
        if (!motionController.usingRootMotion())
        {
            moveDirection.y -= gravity*Time.deltaTime;
            // Grounded passes reset y to -1.1 first, so with a 0.02 s step y reaches -1.5 and
            // keeps the controller pressed to the ground. In the air, y drops by 20 per second
            // until it reaches -20.
            moveDirection.y = Mathf.Clamp(moveDirection.y, -terminalVelocity, 10.0f);

            if (controller.enabled)
                controller.Move(moveDirection*Time.deltaTime);
        }
    }

    #endregion


    /*********************
     * Control Part
     * *******************/

    #region Control Area

    private void UpdateInput()
    {
        //Calculate Movement Vector
        var move = new Vector3(CF2Input.GetAxis("Horizontal"), CF2Input.GetAxis("Vertical"), 0);

        // Diagonal input such as (1,1) is cut to length 1. Squaring the length then keeps the
        // direction but softens small input, so a half tilt of 0.5 becomes 0.25.
        if (move.magnitude > 1f) move.Normalize();

        //apply more sensitivity setting
        move = move.normalized*Mathf.Pow(move.magnitude, 2f);

        //rotated to face camera look direction
        move = cameraTransform.rotation*move;

        // After the camera rotation, the input lies in the camera's view plane. Turning the
        // camera's backward direction onto the character's up lays that plane flat on the ground,
        // so pushing the stick up means moving away from the camera.
        var cf = Quaternion.FromToRotation(Camera.main.transform.forward*-1, myTransform.up);
        move = cf*move;

        //rotate to be oriented to character
        move = Quaternion.Inverse(myTransform.rotation)*move;

        // For example, full forward input has length 0.6 while walking and 0.3 while aiming.
        move *= movementMultiplier;

        desiredMovementDirection = move;

        // Angle in radians of the local direction from straight ahead: 0 for forward, about 1.571
        // for hard right and about ±3.14 for backward. Zero input gives 0.
        m_TurnAmount = Mathf.Atan2(desiredMovementDirection.x, desiredMovementDirection.z);


        ButtonHandler();
    }

    private void Sub_MoveControl()
    {
        // SprintEvent fires only when the sprint flag actually changes, with 1 for on and 0 for
        // off.
        if (sprinting != sprintInput)
        {
            sprinting = sprintInput;
            locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.SprintEvent, sprinting ? 1 : 0);
        }
        nextFallTime = Time.time;
        // The first match wins: aiming 0.30, then firing 0.35, crouching 0.45, sprinting 1.0,
        // otherwise 0.60.
        movementMultiplier = _isAiming ? .30f : isFiring ? .35f : (state == CharacterState.Crouch ? .45f : (sprinting ? 1.0f : .60f));
        // The fixed -1.1 vertical part presses the controller down on every grounded pass.
        moveDirection = new Vector3(desiredVelocity.x, -1.1f, desiredVelocity.z);
        ProcessMovementAnim(moveDirection);
    }

    private void Sub_FallControl()
    {
        // Airborne time under 0.3 s after the last grounded move pass does not count as a fall, so
        // small steps skip the fall animation.
        if (!falling && Time.time > nextFallTime + 0.3f)
        {
            // fallEvent carries 0 both when a fall starts and when the character lands.
            locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.fallEvent, 0);
            falling = true;
            isFiring = false;
            // Falling clears the aim flag but not aimInput, so once the 0.2 s landing delay ends,
            // Sub_AimControl enters aim again if the toggle is still on.
            _isAiming = false;
            sprintInput = false;

            motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, false);

            fallStartLevel = myTransform.position.y;
            if (!jumping)
            {
                motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.fall), 0.1f, anim_MotionLayer);
            }
        }
    }

    private void Sub_LandControl()
    {
        // Clearing both flags makes this block run once per landing. It also holds aim and fire
        // for 0.2 s and cross-fades the land state on layer 0 and on the motion layer.
        if (falling || jumping)
        {
            locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.fallEvent, 0);
            falling = false;
            jumping = false;
            moveInputPressed = false;
            nextFireTime = Time.time + .2f;
            motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.land), 0.1f, 0);
            motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.land), 0.1f, anim_MotionLayer);
        }
    }

    /// <summary>
    /// Pressing fire while not aiming raises the weapon, switches to the fire camera offset and
    /// stops the move animation; releasing it restores the stand or crouch state. While aiming, the
    /// flag still follows the input, but the early returns skip that work, including cameraRig.Aim
    /// and UseItem for that pass.
    /// </summary>
    private void FireSubControl(bool fire)
    {
        if (Time.time < nextFireTime) return;
        // if we're firing, and the fire key is now up
        if (isFiring != fire)
        {
            // set firing state
            isFiring = fire;
            //if we're firing press, do the shot animation and fire the object.
            if (fire)
            {
                if (_isAiming) return;

                //not aiming, quick shoot and play proper anim at the same time
                CrosshairController.instance.ShowCrosshair(true);
                locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.FireEvent, 1);
                playerInventory.AimWeapon(true);
                moveInputPressed = false;
                sprintInput = false;
                cameraRig.SetCameraOffset(fireCameraOffset);
                motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, 0f);
                moveSpeed = 0;
                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, true);

                motionController.crossFade(mecHash.getAimState(isCrouching), 0.1f, 0);
            }
            else
            {
                if (_isAiming) return;

                CrosshairController.instance.ShowCrosshair(false);
                locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.FireEvent, 0);
                playerInventory.AimWeapon(false);

                cameraRig.SetCameraOffset(baseCameraOffset);

                //direction update
                if (state == CharacterState.Stand)
                    SetStand(false);
                else
                    SetCrouch(false);


                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, false);
            }


            cameraRig.Aim(_isAiming);
        }


        // && binds before ||. Hip fire uses the item only after fire has been held for more than
        // 0.25 s, because lastFireTime stops updating at the press, while aimed fire uses it on
        // every pass.
        if (isFiring && !_isAiming && Time.time > lastFireTime+.25f || isFiring && _isAiming)
        {
            playerInventory.UseItem();
        }

        if (!isFiring)
        {
            lastFireTime = Time.time;
        }
    }

    /// <summary>
    /// This runs before FireSubControl, so when aim ends while fire is held, HandleStateTransition
    /// still sees isFiring and keeps the aim animation.
    /// </summary>
    private void Sub_AimControl(bool aim)
    {
        if (Time.time < nextFireTime) return;
        // if we're not aiming and the user aims
        if (_isAiming != aim)
        {
            // aim state
            _isAiming = aim;

            // Entering aim drops sprint, zeroes the forward animation and moveSpeed, and picks the
            // stand or crouch aim animation.
            if (aim)
            {
                locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.AimEvent, 1);
                moveInputPressed = false;

                motionController.crossFade(mecHash.getAimState(isCrouching), 0.1f, 0);

                sprintInput = false;

                cameraRig.SetCameraOffset(aimCameraOffset);
                motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, 0f);
                moveSpeed = 0;
            }
            else
            {
                locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.AimEvent, 0);
                HandleStateTransition();

                cameraRig.SetCameraOffset(baseCameraOffset);
            }

            CrosshairController.instance.ShowCrosshair(_isAiming);
            motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, aim);
            playerInventory.AimWeapon(aim);
            cameraRig.Aim(_isAiming);
        }
    }


    private void ButtonHandler()
    {
        // Unarmed clears fire and aim on every pass, so the aim toggle is lost when switching to
        // unarmed.
        if (playerInventory.weaponType() == WeaponType.Unarmed)
        {
            fireInput = false;
            aimInput = false;
        }
        else
        {
            fireInput = CF2Input.GetButton("Fire1");

            // Aim is a toggle that flips on each right mouse press, not a hold.
            if (CF2Input.GetKeyDown(KeyCode.Mouse1))
            {
                aimInput = !aimInput;
            }
        }

        // Flips the wanted stand or crouch state; MovementCrontrol applies it only while grounded.
        if (CF2Input.GetButtonDown("Crouch"))
            inputState = inputState == CharacterState.Crouch ? CharacterState.Stand : CharacterState.Crouch;


        if (CF2Input.GetKeyUp(KeyCode.LeftShift))
        {
            // Sprint toggles on Left Shift release, but only while not crouching and moving faster
            // than 1 unit/s horizontally; with defaultSpeed 6.5, that means a local direction
            // longer than about 0.154. Turning sprint on clears aim and fire and ends the handler
            // for this pass, so the dodge check is skipped.
            if (!isCrouching && new Vector3(moveDirection.x, 0, moveDirection.z).magnitude > 1)
            {
                sprintInput = !sprintInput;
                if (sprintInput)
                {
                    aimInput = false;
                    fireInput = false;
                    return;
                }
            }
        }

        // Dodge starts on E release when not aiming; inDodge blocks a second dodge until EndDodge
        // runs.
        if (CF2Input.GetKeyUp(KeyCode.E) && !isAiming)
        {
            if(!inDodge)
                Dodge();
        }
    }


    #endregion

    #region RootMotion Area

    private void ProcessMovementAnim(Vector3 _directionVector)
    {
        if (!_isAiming && !isFiring) //run and gun function, allow aim on the move.
        {
            // In free movement, a stop fires once, on the first pass with no movement key held
            // after one was held, unless crouching. It passes the last speed, which the event
            // truncates, so 3.9 becomes 3.
            var hasInput = this.hasInput();
            var inputMagitude = new Vector2(_directionVector.x, _directionVector.z).magnitude;
            if (!hasInput && moveInputPressed && !isCrouching)
            {
                sprintInput = false;
                motionController.StopMovement(preVelocity);
                locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.stopEvent, (int) preVelocity);
            }

            motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, inputMagitude, 0.03f);
            // The int casts truncate: sprinting gives 6 and walking at 3.9 gives 3.
            moveSpeed = sprinting ? (int) defaultSpeed : (int) inputMagitude;
            motionController.SetAttribute(MotionController.MecanimAttribute.turnAmount, m_TurnAmount, 0.1f);

            preVelocity = inputMagitude;
            moveInputPressed = hasInput;
        }
        else
        {
            // Strafe values for aim or fire: the normalized move vector is projected onto the
            // character's forward and right axes. The -1.1 vertical part is still in the vector,
            // so with no input both values are 0 for an upright character, and with input they
            // stay below 1.
            var dy = Vector3.Dot(myTransform.forward, _directionVector.normalized);
            var dx = Vector3.Dot(myTransform.right, _directionVector.normalized);

            motionController.SetAttribute(MotionController.MecanimAttribute.Vertical, dy, 0.1f);
            motionController.SetAttribute(MotionController.MecanimAttribute.Horizontal, dx, 0.1f);
        }
    }


    #endregion

    #region Dodge Area

    /// <summary>
    /// Plays the current stand or crouch state again without shifting the camera offsets.
    /// </summary>
    public void HandleStateTransition()
    {
        if (state == CharacterState.Stand)
            SetStand(false);
        else
            SetCrouch(false);
    }

    bool hasInput()
    {
        // In the editor this checks W, A, S or D; elsewhere it checks only the M key.
        return Application.isEditor ? CF2Input.GetKey(KeyCode.W) || CF2Input.GetKey(KeyCode.A) || CF2Input.GetKey(KeyCode.S) || CF2Input.GetKey(KeyCode.D) : CF2Input.GetKey(KeyCode.M);
    }

    private bool isGrounded(bool debug = false)
    {
        Debug.DrawRay(myTransform.position, Vector3.down*0.1f, Color.green);
        // Grounded if the CharacterController reports it, or if a 0.1-unit ray straight down hits
        // any layer except layer 10.
        return controller.isGrounded ||
               Physics.Raycast(myTransform.position, Vector3.down, 0.1f, ~(1 << 10));
    }

    /*************
     * Dodge Part *
     *************/

    private void Dodge()
    {
        motionController.ResetStop();

        inDodge = true;
        locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.DodgeEvent, 0);
        // isSprint reads sprinting, so with the default values a dodge started while sprinting
        // ends after 0.90 s and any other dodge after 1.05 s.
        dTime = isSprint ? sprintDodgeTime : dodgeTime;

        // Invoke looks the method up by its name string, so this call and the name EndDodge must
        // stay in step.
        Invoke("EndDodge", dTime);

        motionController.crossFade(MecanimHashHandler.GetInstance().DodgeAnim(),0.2f, anim_MotionLayer, 0f);
        motionController.applyRootMotion(true);
    }

    /// <summary>
    /// inDodge is always cleared so a new dodge can start, but root motion is only switched off if
    /// the ability is still active.
    /// </summary>
    void EndDodge()
    {
        inDodge = false;
        if (!abilityActive) return;
        motionController.applyRootMotion(false);

    }

    #endregion

    #region Sate Area

    /// <summary>
    /// Acts only on a real change and passes true, so the camera offsets shift exactly once per
    /// change and stay balanced.
    /// </summary>
    private void SetCharacterState(CharacterState _state)
    {
        if (state != _state)
        {
            state = _state;
            if (state == CharacterState.Stand)
                SetStand(true);
            else
                SetCrouch(true);
        }
    }

    /// <summary>
    /// With newSate true, crouchOffset.y comes back off the three offsets, undoing SetCrouch(true).
    /// Aiming or firing plays the standing aim animation, but only aiming sets the camera offset;
    /// otherwise a stand move state is picked from the current speed.
    /// </summary>
    private void SetStand(bool newSate = false)
    {
        if (newSate)
        {
            locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.StateChange, 1);
            baseCameraOffset.y -= crouchOffset.y;
            aimCameraOffset.y -= crouchOffset.y;
            fireCameraOffset.y -= crouchOffset.y;
        }

        if (_isAiming || isFiring)
        {
            motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.sAim), 0.1f, 0);
            if (_isAiming)
                cameraRig.SetCameraOffset(aimCameraOffset);
        }
        else
        {
            motionController.crossFade(mecHash.getStandMoveState(desiredVelocity.magnitude), 0.1f, 0);
            cameraRig.SetCameraOffset(baseCameraOffset);
        }


        isCrouching = false;
        motionController.ResetStop();
        motionController.SetAttribute(MotionController.MecanimAttribute.Crouch, false);
    }

    private void SetCrouch(bool newSate = false)
    {
        // Returns before any change while airborne.
        if (!isGrounded())
            return;

        if (newSate)
        {
            locoEvents.RaiseEvent(LocomotiveEvents.locoEvents.StateChange, 0);
            baseCameraOffset.y += crouchOffset.y;
            aimCameraOffset.y += crouchOffset.y;
            fireCameraOffset.y += crouchOffset.y;
        }

        // Crouching cancels sprint.
        if (sprintInput)
            sprintInput = false;

        if (_isAiming || isFiring)
        {
            motionController.crossFade(mecHash.getAimState(true), 0.15f, 0);
            if (_isAiming)
                cameraRig.SetCameraOffset(aimCameraOffset);
        }
        else
        {
            motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.cFree), 0.1f, 0);
            cameraRig.SetCameraOffset(baseCameraOffset);
        }


        isCrouching = true;
        motionController.ResetStop();
        motionController.SetAttribute(MotionController.MecanimAttribute.Crouch, true);
    }


    /// <summary>
    /// Takes the crouch shift off the camera offsets when the character was crouched, returning
    /// them to their standing values.
    /// </summary>
    private void ResetCam(bool wasCrouching)
    {
        if (wasCrouching)
        {
            baseCameraOffset.y -= crouchOffset.y;
            aimCameraOffset.y -= crouchOffset.y;
            fireCameraOffset.y -= crouchOffset.y;
        }
    }
    #endregion



    #region Rotation Area

    private void rotationController()
    {
        // Aiming or firing turns the body toward the camera; otherwise the input turn amount
        // steers it.
        if (_isAiming || isFiring)
        {
            camera_Rotation();
        }
        else
        {
            FreeRotation();
        }
    }


    private void FreeRotation()
    {
        vSpineAngle = 0;
        // The turn rate in degrees per second is the turn angle in radians times rotationSpeed, so
        // hard-right input of about 1.571 turns the body at about 471°/s at 300.
        myTransform.Rotate(0, m_TurnAmount*rotationSpeed*Time.deltaTime, 0);
    }


    void camera_Rotation()
    {
        var angleY = cameraTransform.eulerAngles.y;
        // Only the yaw moves toward the camera's yaw, by a fraction dt × aimRotateSpeed of the gap
        // on each pass (0.02 × 10 = 0.2); pitch and roll are kept.
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation,
            Quaternion.Euler(myTransform.rotation.eulerAngles.x, angleY, myTransform.rotation.eulerAngles.z),
            Time.deltaTime*aimRotateSpeed);

        // This runs only while aiming or firing, so the spine takes the camera pivot's pitch.
        vSpineAngle = _isAiming || isFiring ? camPivot.eulerAngles.x : Mathf.LerpAngle(vSpineAngle, 0, Time.deltaTime*(aimRotateSpeed / 2));
    }

    public void SetSpine(float _vAngle)
    {
        // Rotates from the bone's current pose, and FreeRotation sets the angle to 0, so nothing
        // is added outside aim or fire.
        spine.RotateAround(spine.position, myTransform.right, _vAngle);
    }

    #endregion

    #region reset fun

    /// <summary>
    /// Clears every input and state flag. ResetCam runs before state is forced to Stand, so it
    /// still sees whether the character was crouched. The crosshair is hidden only for the owner.
    /// </summary>
    public override void ResetAbility(bool isOwner)
    {
        aimInput = false;
        fireInput = false;
        sprintInput = false;

        _isAiming = false;
        isFiring = false;
        sprinting = false;
        isCrouching = false;

        wasDead = true;

        ResetCam(state == CharacterState.Crouch);

        inputState = CharacterState.Stand;
        state = CharacterState.Stand;

        playerInventory.AimWeapon(false);

        if (isOwner)
            GameMenu.Instance.crossHair.ShowCrosshair(false);
    }

    #endregion

    /// <summary>
    /// Calls SetStand or SetCrouch without newSate, so the camera offsets are not shifted again. If
    /// the character is in the air, it is marked as falling, root motion is turned off and the fall
    /// animation is cross-faded in.
    /// </summary>
    protected override void AbilityEnabled()
    {
        cameraRig.SetCameraOffset(baseCameraOffset);
        playerController.EnableController(true);

        moveInputPressed = false;

        if (isGrounded(true))
        {
            falling = false;

            if (state == CharacterState.Stand)
            {
                SetStand();
            }
            else
            {
                SetCrouch();
            }
        }
        else
        {
            falling = true;
            motionController.applyRootMotion(false);
            fallStartLevel = myTransform.position.y;
            motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.fall), 0.35f, anim_MotionLayer, 0.3f);
        }

        cameraRig.Aim(_isAiming);

        wasDead = false;
    }

    protected override void AbilityDisabled()
    {
        // Releases camera aim and clears any stop state on leaving the ability.
        cameraRig.Aim(false);
        motionController.ResetStop();
    }

    //custom event handler
    public class LocomotiveEvents
    {
        /// <summary>
        /// Handlers receive one int: 1 or 0 for on or off, 1 for standing and 0 for crouching on
        /// StateChange, and the truncated speed on stopEvent.
        /// </summary>
        public delegate void voidEvent(int index);

        public enum locoEvents
        {
            StateChange,
            SprintEvent,
            DodgeEvent,
            AimEvent,
            FireEvent,
            fallEvent,
            stopEvent
        }

        public event voidEvent stateChangeEvent;
        public event voidEvent aimEvent;
        public event voidEvent fireAimEvent;
        public event voidEvent fallEvent;
        public event voidEvent sprintEvent;
        public event voidEvent stopEvent;
        public event voidEvent dodgeEvent;

        /// <summary>
        /// Maps each enum value to its event, with FireEvent going to fireAimEvent. Because of the
        /// null checks, raising an event with no subscribers does nothing.
        /// </summary>
        public void RaiseEvent(locoEvents eventType, int val)
        {
            switch (eventType)
            {
                case locoEvents.StateChange:
                    if (stateChangeEvent != null) stateChangeEvent(val);
                    break;

                case locoEvents.DodgeEvent:
                    if (dodgeEvent != null) dodgeEvent(val);
                    break;


                case locoEvents.AimEvent:
                    if (aimEvent != null) aimEvent(val);
                    break;

                case locoEvents.FireEvent:
                    if (fireAimEvent != null) fireAimEvent(val);
                    break;

                case locoEvents.fallEvent:
                    if (fallEvent != null) fallEvent(val);
                    break;

                case locoEvents.SprintEvent:
                    if (sprintEvent != null) sprintEvent(val);
                    break;

                case locoEvents.stopEvent:
                    if (stopEvent != null) stopEvent(val);
                    break;
            }
        }
    }
}
