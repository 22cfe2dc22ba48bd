/*
 * Runs a zombie's behaviour as a state machine in which each state is a coroutine. SetState stops
 * every running coroutine and starts the one named for the new state, and each coroutine loops
 * once per frame until it calls SetState itself. Idle and RandomWalk search with the field-of-view
 * sensor and switch to ChaseHuman once lookTarget is set. ChaseHuman steers the NavMeshAgent and
 * moves to Combat when close, while losing the target sends the zombie back to Idle. Hit
 * interrupts any state with TakeDamage, which pushes the body back and then resumes the chase
 * toward gamePlayer.
 */
using UnityEngine;
using UnityEngine.AI;
using SensorToolkit;
using System;
using System.Collections;
using SensorToolkit.Example;

public class ZombieAI : MonoBehaviour
{
    public TriggerSensor fovSensor;
    /// <summary>
    /// range.x and range.y bound the radius picked for each random walk.
    /// </summary>
    [Space(2)]
    [MinMaxSlider(10, 100)]
    public Vector2 range;
    public MotionAnimator motionAnimator;

    // The target to move to

    public Transform gamePlayer;
    public Transform lookTarget;

    public enum ZombieState
    {
        Idle,
        Chasing,
        Horde,
        Random,
        Combat,
        TakeDamage,
    }

    // Reference to the NavMeshAgent component
    private NavMeshAgent m_agent;

    public float lookTimeOffset = .3f;
    /// <summary>
    /// Time before which Look will not pulse the sensor again.
    /// </summary>
    private float lastLookTime = 0f;

    public ZombieState zombieState = ZombieState.Idle;

    /// <summary>
    /// Time before which ChaseHuman will not reset the destination.
    /// </summary>
    private float lastSetTime;

    /// <summary>
    /// Radius of the latest random walk, also drawn as the selection gizmo.
    /// </summary>
    private float m_TagetRange;

    public Transform myTransform;

    public void Awake()
    {
        m_agent = GetComponent<NavMeshAgent>();

        myTransform = transform;
    }

    /// <summary>
    /// Every enable restarts the state machine from Idle.
    /// </summary>
    public void OnEnable()
    {
        SetState(ZombieState.Idle);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, m_TagetRange);
    }

    /// <summary>
    /// Stops the agent, then searches each frame: a found target starts the chase, and 5 seconds
    /// with no target start a random walk.
    /// </summary>
    IEnumerator Idle()
    {
        m_agent.ResetPath();
        m_agent.isStopped = true;
        var cacheTime = Time.time;
        motionAnimator.CrossFade("Idle", 0.15f, UnityEngine.Random.Range(0f, 0.9f));
        while (true)
        {
            Look();
            // If the target to go to has been found
            if (lookTarget)
            {
                SetState(ZombieState.Chasing);
                break;
            }
            else if (Time.time - cacheTime > 5f && !lookTarget)
            {
                SetState(ZombieState.Random);
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ChaseHuman()
    {
        m_agent.isStopped = false;
        m_agent.stoppingDistance = 1f;
        motionAnimator.CrossFade("Jog", 0.15f, UnityEngine.Random.Range(0f, 0.9f));
        m_agent.speed = 3.5f;
        while (true)
        {
            // The destination refresh and the checks below run at most every 0.5 seconds, while
            // turning toward the target runs every frame.
            if (Time.time > lastSetTime)
            {
                m_agent.destination = lookTarget.position;
                lastSetTime = Time.time + 0.5f;

                // The target is dropped only when it is both farther than 10 and outside the
                // sensor; coming within the stopping distance of 1 switches to Combat.
                if (Vector3.Distance(lookTarget.position, myTransform.position) > 10f && !fovSensor.IsDetected(lookTarget.gameObject))
                {
                    lookTarget = null;
                    SetState(ZombieState.Idle);
                    break;
                }
                else if (m_agent.remainingDistance <= m_agent.stoppingDistance)
                {
                    if (lookTarget)
                    {
                        SetState(ZombieState.Combat);
                        break;
                    }

                }
            }
            FaceTarget();
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator CheckingInterest()
    {
        yield return new WaitForEndOfFrame();
    }

	/// <summary>
	/// Picks a radius between range.x and range.y and a NavMesh point within it, walks there at
	/// speed 2 and returns to Idle on arrival, or starts chasing if Look finds a target first.
	/// </summary>
	IEnumerator RandomWalk()
	{
        m_TagetRange = UnityEngine.Random.Range(range.x, range.y);
        m_agent.isStopped = false;
        m_agent.stoppingDistance = 0.3f;
        m_agent.destination = RandomPoint(myTransform.position, m_TagetRange);
        m_agent.speed = 2;
        motionAnimator.CrossFade("Walk", 0.15f, UnityEngine.Random.Range(0f, 0.9f));
        yield return new WaitForSeconds(0.1f);
		while (true)
		{
            Look();
            // If the target to go to has been found
            if (lookTarget)
            {
                SetState(ZombieState.Chasing);
                break;
            }
            else if (m_agent.remainingDistance <= m_agent.stoppingDistance)
            {
                SetState(ZombieState.Idle);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
	}

    /// <summary>
    /// A hit while already taking damage is ignored when priority exceeds 1, so priority 0 or 1
    /// restarts the reaction. Example: priority 2 during TakeDamage does nothing.
    /// </summary>
    public void Hit(Vector3 fwd, int priority)
    {
        if (zombieState == ZombieState.TakeDamage && priority > 1)
            return;

        this.hitForward = fwd;
        SetState(ZombieState.TakeDamage);
    }

    private Vector3 hitForward;

    /// <summary>
    /// Alternates between the two hit animations on successive hits, stops the agent and eases the
    /// transform toward a point 0.9 to 1.2 times hitForward away; after 0.8 seconds it chases
    /// gamePlayer if that is set, or else goes idle.
    /// </summary>
    IEnumerator TakeDamage()
    {
        var randSpeed = UnityEngine.Random.Range(0f, .15f);

        if (hitDir == 0)
        {
            motionAnimator.CrossFade("Hit", 0.15f, randSpeed);
        }
        else
        {
            motionAnimator.CrossFade("Hit2", 0.15f, randSpeed);
        }

        hitDir = (hitDir == 0) ? 1 : 0;

        // The push distance scales with the length of the fwd vector given to Hit, since the
        // vector is not normalized here.
        var targetPos = myTransform.position + (hitForward * UnityEngine.Random.Range(.9f, 1.2f));
        var dirOffset = Vector3.zero;
        var cacheTime = Time.time;
        m_agent.isStopped = true;
        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            // Each frame covers 3.5 × deltaTime of the remaining gap, so the push slows as it
            // nears targetPos.
            myTransform.position = Vector3.Lerp(myTransform.position, targetPos, Time.deltaTime * 3.5f);

            if (Time.time > cacheTime + .8f)
            {
                if (gamePlayer != null)
                {
                    lookTarget = gamePlayer;
                    SetState(ZombieState.Chasing);
                }
                else
                {
                    SetState(ZombieState.Idle);

                }
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private int hitDir;

    /// <summary>
    /// Faces the target and logs an attack every 2 seconds, with the first log after 2 seconds.
    /// </summary>
    IEnumerator Combat()
    {
		var lookTime = 2f;
		var atkTime = Time.time + lookTime;
        motionAnimator.CrossFade("Idle", 0.15f, UnityEngine.Random.Range(0f, 0.9f));
        while (true)
        {
            // Farther than 2.5 while detected, the zombie chases; farther than 5 while undetected,
            // it forgets the target; between 2.5 and 5 while undetected, it stays in combat.
            if (Vector3.Distance(lookTarget.position, myTransform.position) > 2.5f && fovSensor.IsDetected(lookTarget.gameObject))
            {
                SetState(ZombieState.Chasing);
                break;
            }
            else if (Vector3.Distance(lookTarget.position, myTransform.position) > 5f && !fovSensor.IsDetected(lookTarget.gameObject))
            {
                lookTarget = null;
                SetState(ZombieState.Idle);
                break;
            }
                
            if(Time.time > atkTime)
			{
                Debug.Log("Attack!");
				atkTime = Time.time + lookTime;
			}

            FaceTarget();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// StartCoroutine by string needs each name to match its coroutine method exactly; Horde starts
    /// nothing, so no coroutine runs in that state.
    /// </summary>
    void SetState(ZombieState _state)
    {
        StopAllCoroutines();

        zombieState = _state;

        switch (_state)
        {
            case ZombieState.Idle:
                {
                    StartCoroutine("Idle");
                    break;
                }
            case ZombieState.Chasing:
                {
                    StartCoroutine("ChaseHuman");
                    break;
                }
            case ZombieState.Horde:
                {
                    Debug.Log("No Horde");
                    break;
                }
            case ZombieState.Random:
                {
                    StartCoroutine("RandomWalk");
                    break;
                }
            case ZombieState.Combat:
                {
                    StartCoroutine("Combat");
                    break;
                }
            case ZombieState.TakeDamage:
                {
                    StartCoroutine("TakeDamage");
                    break;
                }
        }
    }
    /// <summary>
    /// Pulses the sensor at most once per lookTimeOffset, so a value of 0.3 allows about three
    /// pulses a second. A detection sets lookTarget to the nearest object, and no detection leaves
    /// lookTarget unchanged.
    /// </summary>
    private void Look()
    {
        if (Time.time > lastLookTime)
        {
            fovSensor.Pulse();
            if (fovSensor.GetDetectedCount() > 0)
            {
                lookTarget = fovSensor.GetNearest().transform;
            }
            lastLookTime = Time.time + lookTimeOffset;
        }
    }

    void FaceTarget()
    {
        // Code to rotate towards target
        Vector3 dir = lookTarget.position - myTransform.position;
        // Zeroing y limits the turn to yaw; each frame rotates by the fraction 10 × deltaTime of
        // the remaining angle.
        dir.y = 0;
        Quaternion dirRot = Quaternion.LookRotation(dir);
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, dirRot, 10f * Time.deltaTime);
    }

    /// <summary>
    /// Tries up to 30 random points inside a sphere of the given radius and returns the first one
    /// found within 1 of the NavMesh; if every try misses, it returns the zombie's current
    /// position.
    /// </summary>
    private Vector3 RandomPoint(Vector3 center, float range)
    {
        NavMeshHit hit;
        for (int i = 0; i < 30; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range;
            if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas))
            {
                return hit.position;
            }
        }
        return myTransform.position;
    }

    public void Horde()
    {
    }

    public void HeardNoise(Vector3 position, int priority)
    {
    }

    public void NotifyCloseZombies()
    {
    }
    public void Spawn()
    {
    }
}
