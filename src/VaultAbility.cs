/*
 * Decides whether the player can vault over or climb onto an obstacle ahead, then uses root target
 * matching to animate the body onto it. AbilityCheck sweeps a box forward, and EvaluateObstacle
 * casts rays downward to find the ledge top and a landing surface past it. It stores ledgePoint,
 * landPoint, distanceToLedge and currentType in fields. AbilityEnabled reads those fields to pick
 * a MecAnim and start its first state, so it depends on a successful AbilityCheck having run
 * first. Each UpdateAbility frame then steps through the clip's match segments until it hands
 * control back to locomotion, and AbilityDisabled reverses the controller, IK and layer changes.
 */
using UnityEngine;

public class VaultAbility : Ability
{
    public LayerMask VatableLayer;

    [Header("Distances")]
    public float lowHieght = 0.5f;
    public float lowDepthDist = 1.4f;
    public float mediumHeight = 1.2f;
    public float highHeight = 1.8f;

    public float maxLedgeHeight = 2.5f;

    /// <summary>
    /// How far past the ledge point, along the player's facing, the landing surface is probed.
    /// </summary>
    public float depthSpace = 1;
    // space for the player between the ledge and object in front.
    public float backDist = 0.1f;

    public float rayDistance = 2.0f;

    public float _extent = 2f;

    /// <summary>
    /// Each height band lists its vault entry just before its climb entry, so adding one to a vault
    /// value gives the matching climb; EvaluateObstacle depends on this order.
    /// </summary>
    public enum VaultType
    {
        LowVault,
        LowClimb,
        MediumVault,
        MediumClimb,
        HighVault,
        HighClimb,
        None
    }

    public VaultType currentType;

    public Transform ledgeGO;
    public Transform landGO;

    public MecAnim vaultAnim;
    public MecAnim highVault;
    public MecAnim climb;

    /// <summary>
    /// boxOffset is in the player's local space and is rotated into world space before the cast;
    /// boxScale is passed straight through as the box half-extents.
    /// </summary>
    public Vector3 boxOffset;
    public Vector3 boxScale;

    public Vector3 baseCameraOffset;

    private bool mixedMotion = false;

    public enum VaultDistance
    {
        Far,
        Medium,
        Close
    }

    private RaycastHit rayhit;
    private RaycastHit depthHit;

    private Vector3 landPoint;
    private Vector3 ledgePoint;
    private Vector3 forwardPoint;
    private Vector3 ledgeForward;
    /// <summary>
    /// How far the box cast travelled before it hit; getStartTime turns this into a clip start
    /// time.
    /// </summary>
    private float distanceToLedge;

    /// <summary>
    /// Player rotation captured at enable, used to turn match offsets into world space so they stay
    /// fixed while the body turns during the clip.
    /// </summary>
    private Quaternion playerRotation;
    private bool landMatch;

    public enum VaultMode
    {
        Single,
        Double
    }

    private VaultMode vaultMode;

    /// <summary>
    /// In single mode this indexes the current motion's matchRoot entries; in combined mode it
    /// indexes currentMecanim.matchMotions.
    /// </summary>
    private int animIndex;

    /// <summary>
    /// Hash of the state expected on animator layer 0; the update methods wait until that state is
    /// playing.
    /// </summary>
    private int animationHash;

    private MatchMotion currMotion;
    private MecAnim currentMecanim;

    private bool hadIk;

    protected override void Init()
    {

    }

	public override bool AbilityCheck ()
	{
        // Vaulting is refused while airborne or while the combat ability is active.
        if (!controller.isGrounded || playerController.getCurrentAbility() == PlayerController.AbilityType.Combat)
            return false;

        return DetectObject();
	}

    protected override void AbilityChecker()
    {
    }

    protected override void FixedUpdateAbility()
    {
    }

    protected override void UpdateAbility()
    {
        if (!mixedMotion)
        {
            UpdateSingleMode();
        }
        else
        {
            UpdateCombineMode(); 
        }

    }

    protected override void LateUpdateAbility()
    {

    }

    bool DetectObject()
    {
        // The box starts at the player position plus the rotated offset and sweeps forward up to
        // rayDistance, hitting only VatableLayer.
        Vector3 point = myTransform.position + (myTransform.rotation * boxOffset);

        Vector3 halfExtent = boxScale;
        Vector3 fwd = myTransform.forward;
        Quaternion orientation = myTransform.rotation;

        RaycastHit hit;
        if (Physics.BoxCast(point, halfExtent, fwd, out hit, orientation, rayDistance, VatableLayer))
        {

            distanceToLedge = hit.distance;

            return EvaluateObstacle(depthSpace, hit);
        }

        return false;
    }

    /// <summary>
    /// Example with mediumHeight 1.2 and highHeight 1.8: 0.9 gives LowVault, 1.5 gives MediumVault,
    /// and 2.0 gives HighVault; a height exactly 1.2 or 1.8 also lands in the final branch.
    /// </summary>
    VaultType getVaultType(float height)
    {
        if(height < mediumHeight)
        {
            return VaultType.LowVault;
        }
        else if(height > mediumHeight && height < highHeight)
        {
            return VaultType.MediumVault;
        }
        else
        {
            return VaultType.HighVault;
        }
    }

    /// <summary>
    /// Turns the box-cast distance into a closeness fraction and picks a start time, where each
    /// Vector2 holds the start time in x and the fraction limit in y. Example: rayDistance 2 and a
    /// hit at 1.5 give 0.25; below _farStartTime.y it returns _farStartTime.x, otherwise it tries
    /// the medium band and then falls back to closeStartTime.
    /// </summary>
    float getStartTime(MecAnim _mecAnim)
    {
        float dist = (rayDistance - distanceToLedge) / rayDistance;

        if(dist < _mecAnim._farStartTime.y)
        {
            return _mecAnim._farStartTime.x;
        }
        else if(dist < _mecAnim._medStartTime.y)
        {
            return _mecAnim._medStartTime.x;
        }
        else
        {
            return _mecAnim.closeStartTime;
        }

    }

    /// <summary>
    /// Returns true whenever a ledge top is found within maxLedgeHeight, even if no landing point
    /// is found, and places the ledgeGO and landGO markers along the way.
    /// </summary>
    bool EvaluateObstacle(float depth, RaycastHit hit)
    {
        // now get ledge
        bool ledgeMatch = Physics.Raycast(hit.point + new Vector3(0, 2f, 0), Vector3.down, out rayhit, 2.1f);
        Debug.DrawRay(hit.point + new Vector3(0, 2f, 0), Vector3.down * 2.1f, Color.red,5);

        // The ledge ray starts 2 above the side hit and runs 2.1 down, so it only finds a top
        // between 2 above and 0.1 below that hit; height is measured from the player's feet.
        float height = rayhit.point.y - myTransform.position.y;

        // No top surface, or one higher than maxLedgeHeight, rejects the obstacle and clears
        // currentType.
        if (!ledgeMatch || height > maxLedgeHeight)
        {
            currentType = VaultType.None;
            return false;
        }

        int vType = (int)getVaultType(height);

        ledgePoint = rayhit.point;
        // The negated hit normal points into the obstacle and becomes the ledge marker's forward.
        ledgeForward = -hit.normal;

        ledgeGO.position = ledgePoint;
        ledgeGO.forward = ledgeForward;
        // Now find Landing Point

        bool depthMatch = Physics.Raycast(ledgePoint + myTransform.TransformDirection(new Vector3(0, 1f, depth)),
            Vector3.down, out depthHit, 1.35f);

        // The probe starts 1 above the ledge and depth ahead along the player's facing, and its
        // 1.35 length reaches 0.35 below ledge height; the debug ray is drawn green on a hit and
        // red on a miss.
        if(depthMatch)
        {
            Debug.DrawRay(ledgePoint + myTransform.TransformDirection(new Vector3(0, 1f, depth)),
                Vector3.down * 1.35f, Color.green,5);
        }
        else
        {
            Debug.DrawRay(ledgePoint + myTransform.TransformDirection(new Vector3(0, 1f, depth)),
    Vector3.down * 1.35f, Color.red, 5);
        }

        // A surface just past the ledge means the top continues, so the type is promoted to its
        // climb variant. Example: height 1.0 gives LowVault (0), and a hit here makes it LowClimb
        // (1).
        if (depthMatch)
        {
            vType++;
            landPoint = depthHit.point;
            landGO.position = depthHit.point;
            landMatch = true;
        }
        else
        {
            // Trying for any point
            landMatch = Physics.Raycast(ledgePoint + myTransform.TransformDirection(new Vector3(0, .35f, depth)),
                Vector3.down, out depthHit, 3f);
            // The fallback ray starts 0.35 above ledge height and runs 3 down, looking for ground
            // on the far side; landGO is not moved here, and if this ray also misses, landMatch
            // stays false.
            if (landMatch)
            {
                landPoint = depthHit.point;
            }
        }

        currentType = (VaultType)vType;



        return true;
    }

    /// <summary>
    /// Matches one animation's root segments in order; each segment stays active until the base
    /// layer's normalizedTime reaches its endNormalizeTime, and the ability ends at endTime.
    /// </summary>
    void UpdateSingleMode()
    {
        // These guards skip the frame until the crossfaded state is playing with no transition
        // under way, so normalizedTime refers to the vault clip.
        if (motionController.getCurrentAnimHash(0) != animationHash)
        {
            return;
        }

        if (motionController.isInTransition(0))
        {
            return;
        }

        int index = animIndex;

        if (index < currMotion.matchRoot.Count)
        {
            // get current anim point
            if (motionController.getBaseStateInfo().normalizedTime >= currMotion.matchRoot[index].endNormalizeTime)
            {
                // The index advances on this frame, and matching for the next segment starts on
                // the following frame.
                animIndex++;
            }
            else
            {
                // When there is no landing point, a segment that needs ground is held without
                // matching; once fallTime is reached, control returns to locomotion.
                if(currMotion.matchRoot[index].needGround && !landMatch)
                {
                    if (motionController.getBaseStateInfo().normalizedTime >= currentMecanim.fallTime)
                    {
                        playerController.SetAbility(PlayerController.AbilityType.Locomotive);
                        return;
                    }
                    
                    return;
                    
                }

                // The target is the ledge or landing point plus the segment offset, rotated by the
                // rotation captured at enable.
                Vector3 point = (currMotion.matchRoot[index].pointType == MatchRoot.PointType.Ledge) ? ledgePoint : landPoint;

                point += playerRotation * currMotion.matchRoot[index].offset;

                AvatarTarget part = currMotion.matchRoot[index].target;

                Vector2 timeRange = currMotion.matchRoot[index].timeRange;

                // landGO is moved only for segments after the first.
                if(index > 0)
                {
                    landGO.position = point;
                }

                // The mask gives the x position component weight 0, y and z weight 1, and rotation
                // weight 0, applied within the segment's timeRange.
                motionController.MatchTarget(point, Quaternion.identity,
                    part, new MatchTargetWeightMask(new Vector3(0,1,1), 0),timeRange.x,timeRange.y);
            }
        }

        if (motionController.getBaseStateInfo().normalizedTime >= currentMecanim.endTime)
        {
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }
    }

    /// <summary>
    /// Plays one animation state per matchMotions entry and matches only the first root segment of
    /// each; when that segment's endNormalizeTime passes, it crossfades to the next state from that
    /// state's startOffset.
    /// </summary>
    void UpdateCombineMode()
    {
        if (motionController.getCurrentAnimHash(0) != animationHash)
        {
            return;
        }

        if (motionController.isInTransition(0))
        {
            return;
        }

        int index = animIndex;

        if (index < currentMecanim.matchMotions.Count)
        {
            currMotion = currentMecanim.matchMotions[index];
        }

        if (index < currentMecanim.matchMotions.Count)
        {
            // get current anim point
            if (motionController.getBaseStateInfo().normalizedTime >= currMotion.matchRoot[0].endNormalizeTime)
            {
                animIndex++;
                if (animIndex < currentMecanim.matchMotions.Count)
                {
                    MecanimHashHandler handler = MecanimHashHandler.GetInstance();
                    // Updating animationHash makes the guards above wait for the new state before
                    // any further matching.
                    animationHash = handler.mecHash[currentMecanim.matchMotions[animIndex].AnimName];
                    currMotion = currentMecanim.matchMotions[animIndex];
                    motionController.crossFade(animationHash, 0.1f, currentMecanim.matchMotions[animIndex].startOffset);
                    // crossfade next blend tree
                }
            }
            else
            {
                if (currMotion.matchRoot[0].needGround && !landMatch)
                {
                    if (motionController.getBaseStateInfo().normalizedTime >= currentMecanim.fallTime)
                    {
                        playerController.SetAbility(PlayerController.AbilityType.Locomotive);
                        return;
                    }
                    return;
                }

                Vector3 point = (currMotion.matchRoot[0].pointType == MatchRoot.PointType.Ledge) ? ledgePoint : landPoint;

                point += playerRotation * currMotion.matchRoot[0].offset;

                AvatarTarget part = currMotion.matchRoot[0].target;

                Vector2 timeRange = currMotion.matchRoot[0].timeRange;

                motionController.MatchTarget(point, Quaternion.identity,
                    part, new MatchTargetWeightMask(new Vector3(0, 1, 1), 0), timeRange.x, timeRange.y);
            }
        }

        // Only once the last motion plays, endTime is read against the last state's normalizedTime.
        if (animIndex >= currentMecanim.matchMotions.Count - 1 && motionController.getBaseStateInfo().normalizedTime >= currentMecanim.endTime)
        {
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }

    }

    /// <summary>
    /// Captures the player rotation, disables the controller, picks a MecAnim from currentType,
    /// turns hand IK off while remembering it was on, and crossfades into the first motion from a
    /// distance-based start time.
    /// </summary>
    protected override void AbilityEnabled()
    {

        cameraRig.SetCameraOffset(baseCameraOffset);
        mixedMotion = false;
        playerRotation = myTransform.rotation;
        playerController.EnableController(false);

        MecanimHashHandler handler = MecanimHashHandler.GetInstance();

        animIndex = 0;

        // The low vault uses vaultAnim, the medium and high vaults use highVault, and every climb
        // type uses climb; all of them come from the shared hash handler.
        switch (currentType)
        {
            case VaultType.LowVault:
                {
                    currentMecanim = handler.vaultAnim;
                    break;
                }
            case VaultType.LowClimb:
                {
                    currentMecanim = handler.climb;
                    break;
                }
            case VaultType.MediumVault:
                {

                    currentMecanim = handler.highVault;
                    break;
                }
            case VaultType.MediumClimb:
                {
                    currentMecanim = handler.climb;
                    break;
                }
            case VaultType.HighVault:
                {
                    currentMecanim = handler.highVault;
                    break;
                }
            case VaultType.HighClimb:
                {
                    currentMecanim = handler.climb;
                    break;
                }
            case VaultType.None:
                {
                    Debug.LogError("IDK man");
                    break;
                }
        }
        
        if (motionController.useIk)
        {
            hadIk = true;
            motionController.UseHand_IK(false, true);
        }

        // This flag decides on every frame whether UpdateCombineMode or UpdateSingleMode runs.
        mixedMotion = (currentMecanim.mecType == MecAnim.MecType.Mixed);

        currMotion = currentMecanim.matchMotions[0];
        animationHash = handler.mecHash[currMotion.AnimName];
        motionController.crossFade(animationHash, 0.1f, getStartTime(currentMecanim));

        // The IK layer weight stays at zero during the vault, and AbilityDisabled restores it.
        motionController.SetLayerWeight((int)MotionController.ExtraLayers.IK, 0, 0);
    }

    /// <summary>
    /// Reverses AbilityEnabled: sets the IK layer weight back to 1, re-enables the controller,
    /// restores hand IK only if it had been on, and resets currentType to None.
    /// </summary>
    protected override void AbilityDisabled()
    {

        motionController.SetLayerWeight((int)MotionController.ExtraLayers.IK, 1, 2);

        playerController.EnableController(true);
        currentType = VaultType.None;

        if(hadIk)
        {
            motionController.UseHand_IK(true, false);
            hadIk = false;
        }
    }

}
