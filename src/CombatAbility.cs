/*
 * Runs a melee combo as a player ability. Enabling it plays a random left- or right-side attack
 * clip, and each frame UpdateAbility reads that clip's normalized time to land the hit, take the
 * next Fire1 press, chain the next attack and finally hand control back to locomotion. A hit
 * reaches every ZombieAI the trigger sensor detects at that moment. Before each chained hit, a box
 * cast along the stick direction picks the enemy to face, and the character is pulled toward an
 * enemy it has just switched to. Init must run before PlayHitAnim so the state hashes are filled
 * in.
 */
using UnityEngine;
using SensorToolkit;
using System.Collections.Generic;


public class CombatAbility : Ability {

    // Construct that describes which layers should the RayCast check.
    public LayerMask enemyMask = 0;

    // Distance the ray goes away from the Player it checks.
    public float rayDistance = 2.0f;

    public Vector3 boxOffset;
    public Vector3 boxScale;

    //communicates with hit collider
    public TriggerSensor triggerSensor;

    public List<CombatMotionAnimationData> LAttack;
    public List<CombatMotionAnimationData> RAttack;

    private int hitIndex = 0;
    public bool hasNextAttack = false;
    private bool transitioning = false;
    private Transform currentEnemy;

    /// <summary>
    /// Hash of the attack state now playing; UpdateAbility does nothing until the animator's
    /// current state on the motion layer equals it.
    /// </summary>
    public int currAttack;

    //raycast
    RaycastHit ray;

    //cam offset
    public Vector3 cameraOffset;

    //melee hit dir
    private int hitDir = 0; //-1 = random, 0 = collider 1, 1 = collider 2

    CombatMotionAnimationData currentMotion;

    private MeleeProxy proxyObj;

    /// <summary>
    /// True once the current motion has dealt its hit; PlayHitAnim clears it so each attack damages
    /// only once.
    /// </summary>
    private bool attack = false;
    private Vector3 m_desiredMovementDirection;
    /// <summary>
    /// The setter caps the length at 1 and keeps shorter vectors as they are, e.g. (2,0,0) becomes
    /// (1,0,0) while (0.5,0,0) is unchanged.
    /// </summary>
    private Vector3 desiredMovementDirection
    {
        get { return m_desiredMovementDirection; }
        set
        {
            m_desiredMovementDirection = value;
            if (m_desiredMovementDirection.magnitude > 1f) m_desiredMovementDirection = m_desiredMovementDirection.normalized;
        }
    }

    /// <summary>
    /// Turns the local input direction back into world space; with no input it falls back to the
    /// facing direction, so the box cast always has a direction.
    /// </summary>
    private Vector3 desiredVelocity
    {
        get
        {
            return
            m_desiredMovementDirection != Vector3.zero
            ? myTransform.rotation * (m_desiredMovementDirection * 1f)
            : myTransform.forward;
        }
    }

    /// <summary>
    /// Converts each state name to its animator hash once, so crossFade and the comparison with
    /// currAttack work on ints.
    /// </summary>
    protected override void Init()
    {
        for (int i = 0; i < LAttack.Count; i++)
        {
            LAttack[i].stateHash = Animator.StringToHash(LAttack[i].stateName);
        }
        for (int i = 0; i < RAttack.Count; i++)
        {
            RAttack[i].stateHash = Animator.StringToHash(RAttack[i].stateName);
        }
    }

    protected override void AbilityChecker()
    {
        return;
    }

    public override bool AbilityCheck()
    {
        return false;
    }

    protected override void FixedUpdateAbility()
    {
        
        UpdateInput();
        Debug.DrawRay(myTransform.position, this.desiredVelocity.normalized * 4f, Color.green);
    }

    /// <summary>
    /// Turns toward the enemy by 10*deltaTime of the remaining angle (about 0.17 per frame at 60
    /// fps) and, only while switching targets and before 60% of the clip, slides toward a point 0.9
    /// units short of the enemy.
    /// </summary>
    private void SyncWithTarget(float normalizeTime = 0f)
    {
        Vector3 vectorToTarget = currentEnemy.position - myTransform.position;
        // Dropping the height difference keeps the character upright instead of tilting toward a
        // taller or lower target.
        vectorToTarget.y = 0;
        var targetRotation = Quaternion.LookRotation(vectorToTarget);
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, 10 * Time.deltaTime);
        if (transitioning && normalizeTime < 0.6f)
        {
            var targetPosition = new Vector3(currentEnemy.position.x, myTransform.position.y, currentEnemy.position.z);
            targetPosition -= myTransform.forward * 0.9f;//offset
            myTransform.position = Vector3.Lerp(myTransform.position, targetPosition, Time.deltaTime * 5);
        }
    }

    private float NormalizeTime(int layer)
    {
        var stateInfo = motionController.getBaseStateInfo(layer);

        return stateInfo.normalizedTime;
    }

    /// <summary>
    /// Both bounds are exclusive, so exactly 0.3 or 0.6 falls outside the window.
    /// </summary>
    private bool WithinRange(float val, float min, float max)
    {
        return val > min && val < max;
    }

    protected override void UpdateAbility()
    {
        // During a cross-fade the normalized time still belongs to the old state, so the timing
        // windows below would read the wrong clip.
        if (motionController.getCurrentAnimHash(anim_MotionLayer) != currAttack || motionController.isInTransition(anim_MotionLayer))
            return;

        int layer = anim_MotionLayer;

        // While switching targets, root motion stays off because SyncWithTarget moves the
        // transform itself.
        if (!motionController.usingRootMotion() && !transitioning)
        {
            motionController.applyRootMotion(true);
        }

        if (currentEnemy)
            SyncWithTarget(NormalizeTime(layer));
        
        //if we haven attacked and we are within the attack time
        if (!attack && NormalizeTime(layer) > currentMotion.attackTime)
        {
            Attack();
        }

        // Input window at 30–60% of the clip; each accepted press flips the side, 0 to 1 or 1 to
        // 0.
        if (WithinRange(NormalizeTime(layer), 0.3f, 0.6f))
        {
            if (!hasNextAttack)
            {
                if (ControlFreak2.CF2Input.GetButtonDown("Fire1"))
                {
                    hasNextAttack = true;
                    hitDir = (hitDir == 0) ? 1 : 0;
                }
            }
        }

        // This window overlaps the input window, so a press at 0.58 chains in the same frame,
        // while a press at 0.4 waits until the clip passes 0.55.
        if (hasNextAttack && WithinRange(NormalizeTime(layer), 0.55f, 0.8f))
        {
            DetectEnemy();
            PlayHitAnim();
        }

        // With no chained attack, the combo ends once the clip passes 90%.
        if (NormalizeTime(layer) > 0.9f)
        {
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }
    }

    protected override void LateUpdateAbility()
    {
        return;
    }

    /// <summary>
    /// Hits every detected zombie along the character's forward direction, then marks the attack
    /// done even if nothing was detected.
    /// </summary>
    private void Attack()
    {
        if (triggerSensor.GetDetectedCount() > 0){
            List<ZombieAI> zombs = triggerSensor.GetDetectedComponent<ZombieAI>();
            for(int i = 0; i < zombs.Count; i++) zombs[i].Hit(myTransform.forward, 0);
        }
        attack = true;
    }

    private void PlayHitAnim()
    {
        // Root motion is turned off when a new target was just found, so the pull toward it is not
        // fought by animation movement.
        motionController.applyRootMotion( !transitioning );
        // -1 is set by AbilityEnabled, so the opening attack side is random; the integer
        // Random.Range excludes its upper bound, giving 0 or 1.
        if (hitDir == -1)
            hitDir = Random.Range(0, 2);
        if (hitDir == 0)
        {
            // The chosen list must hold at least one entry.
            int randomNum = Random.Range(0, LAttack.Count);
            motionController.crossFade(LAttack[randomNum].stateHash, 0.1f, anim_MotionLayer);
            currAttack = LAttack[randomNum].stateHash;
            hitIndex = randomNum;
            currentMotion = LAttack[ randomNum ];
        }
        else
        {
            int randomNum = Random.Range(0, RAttack.Count);
            motionController.crossFade(RAttack[randomNum].stateHash, 0.1f, anim_MotionLayer);
            currAttack = RAttack[randomNum].stateHash;
            hitIndex = randomNum;
            currentMotion = RAttack[randomNum];
        }
        attack = false;
        hasNextAttack = false;

    }

    /// <summary>
    /// Clears the side so PlayHitAnim picks one at random, then starts the first attack right away.
    /// </summary>
    protected override void AbilityEnabled()
    {
        hitDir = -1;
        cameraRig.SetCameraOffset(cameraOffset);
        PlayHitAnim();
    }

    /// <summary>
    /// Forgetting the target makes the next combo search again instead of sticking to the old
    /// enemy.
    /// </summary>
    protected override void AbilityDisabled()
    {
        currentEnemy = null;
        transitioning = false;
        motionController.applyRootMotion(false);
        motionController.crossFade("Base State", 0.1f, anim_MotionLayer);
    }

    /// <summary>
    /// The box sits at boxOffset in the character's local frame and is swept along the current
    /// stick direction; a hit marks a transition only when it is a different transform, and a miss
    /// keeps the old enemy but ends any transition.
    /// </summary>
    private bool DetectEnemy()    //Method that detect the Enemy distance. Could be placed on Update too.
    {
        var pos = myTransform.position + myTransform.rotation * boxOffset;
        var scale = boxScale;
        var q = myTransform.rotation;

        UpdateInput();

        transitioning = false;
        // If the RayCast hit the some mask, it is entered in the if-statement.
        if (Physics.BoxCast(pos,scale, desiredVelocity.normalized, out ray,q, rayDistance, enemyMask))
        {
            transitioning = currentEnemy != ray.transform;
            currentEnemy = ray.transform;
        }
        return true;
    }

    private void UpdateInput()
    {
        {
            // Stick input above length 1 is normalized; below it the length is squared, so a
            // half-tilted stick gives 0.25.
            Vector3 moveVec = new Vector3(ControlFreak2.CF2Input.GetAxis("Horizontal"), ControlFreak2.CF2Input.GetAxis("Vertical"), 0);

            if (moveVec.magnitude > 1)
                moveVec = moveVec.normalized;
            else
                moveVec = moveVec.normalized * Mathf.Pow(moveVec.magnitude, 2);

            // Rotates the stick vector into camera space, tilts it so the camera's back vector
            // matches the character's up, then expresses it in the character's local frame.
            moveVec = cameraTransform.rotation * moveVec;

            Quaternion targetCharacterRotation = Quaternion.FromToRotation(Camera.main.transform.forward * -1f, myTransform.up);
            moveVec = targetCharacterRotation * moveVec;
            
            moveVec = Quaternion.Inverse(myTransform.rotation) * moveVec;
            moveVec = moveVec * 1;

            this.desiredMovementDirection = moveVec;
        }
    }
}
