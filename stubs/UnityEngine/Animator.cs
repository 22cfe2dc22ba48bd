// Stand-in for UnityEngine's Animator (parameters, per-layer states, fades, MatchTarget; no clips) and the AI navigation agent.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum HumanBodyBones
	{
		Spine, Head
	}

	public enum AvatarTarget { RightHand }

	public enum AvatarIKGoal { LeftHand }

	public struct MatchTargetWeightMask
	{
		public Vector3 positionXYZWeight;
		public float rotationWeight;
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return Animator.StringToHash(name) == shortNameHash; }
	}

	public abstract class StateMachineBehaviour
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		class Layer { public int state; public float time; public float fadeLeft; public float weight; }
		class Match { public Vector3 position; public Vector3 mask; public float start, end; public Vector3 from; public bool begun; }

		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly List<Layer> layers = new List<Layer>();
		Match match;
		public bool applyRootMotion;
		/// <summary>
		/// Always zero here; Unity gives the root motion change over the last frame.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		Layer L(int index)
		{
			while (layers.Count <= index) layers.Add(new Layer { weight = layers.Count == 0 ? 1f : 0f });
			return layers[index];
		}

		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

		// Moves the parameter towards the value as a critically damped spring over dampTime would.
		void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			parameters[id] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
		}

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		float GetFloat(int id) { return parameters.TryGetValue(id, out object v) && v is float f ? f : 0f; }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }

		public void CrossFade(string stateName, float transitionDuration) { CrossFade(StringToHash(stateName), transitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(StringToHash(stateName), transitionDuration, layer, float.NegativeInfinity); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { CrossFade(StringToHash(stateName), transitionDuration, layer, normalizedTime); }

		public void CrossFade(int stateHashName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			// Layer -1 means layer 0 here; Unity plays the first layer holding the state.
			Layer l = L(Mathf.Max(0, layer));
			l.state = stateHashName;
			l.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			l.fadeLeft = transitionDuration;
		}

		public void Play(string stateName) { CrossFade(StringToHash(stateName), 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { CrossFade(StringToHash(stateName), 0f, layer, normalizedTime); }
		public void Play(int stateNameHash) { CrossFade(stateNameHash, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { CrossFade(stateNameHash, 0f, layer, normalizedTime); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = L(layerIndex);
			// Without clips, time counts seconds since the state began, so normalizedTime reaches
			// 1 after one second, not at the clip's end as in Unity.
			return new AnimatorStateInfo { shortNameHash = l.state, normalizedTime = l.time };
		}

		public bool IsInTransition(int layerIndex) { return L(layerIndex).fadeLeft > 0f; }
		public void SetLayerWeight(int layerIndex, float weight) { L(layerIndex).weight = weight; }
		public float GetLayerWeight(int layerIndex) { return L(layerIndex).weight; }

		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
		{
			// Only position is matched here; rotation, its weight and the body part are ignored,
			// unlike Unity.
			match = new Match { position = matchPosition, mask = weightMask.positionXYZWeight, start = startNormalizedTime, end = targetNormalizedTime };
		}

		/// <summary>
		/// Found here as a descendant transform named like the bone; Unity reads the humanoid
		/// avatar's bone mapping.
		/// </summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return Find(transform, humanBoneId.ToString()); }

		static Transform Find(Transform t, string name)
		{
			foreach (Transform c in t.children)
			{
				if (c.name == name) return c;
				Transform f = Find(c, name);
				if (f != null) return f;
			}
			return null;
		}

		// No skeleton is posed here, so IK goals change nothing.
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }

		/// <summary>
		/// Empty here; Unity applies the frame's root motion to the transform.
		/// </summary>
		public void ApplyBuiltinRootMotion() { }

		internal override void EngineFrame()
		{
			float dt = Time.deltaTime;
			foreach (Layer l in layers)
			{
				l.time += dt;
				l.fadeLeft = Mathf.Max(0f, l.fadeLeft - dt);
			}
			ApplyMatch();
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToArray())
			{
				Engine.Send(mb, "OnAnimatorMove");
				Engine.Send(mb, "OnAnimatorIK", 0);
			}
		}

		// Moves the transform to the match position on the masked axes between the start and target normalized times.
		void ApplyMatch()
		{
			if (match == null) return;
			float t = L(0).time;
			if (t < match.start) return;
			if (!match.begun) { match.begun = true; match.from = transform.position; }
			float k = match.end <= match.start ? 1f : Mathf.Clamp01((t - match.start) / (match.end - match.start));
			Vector3 p = transform.position;
			Vector3 goal = match.from + (match.position - match.from) * k;
			transform.position = new Vector3(
				Mathf.Lerp(p.x, goal.x, match.mask.x), Mathf.Lerp(p.y, goal.y, match.mask.y), Mathf.Lerp(p.z, goal.z, match.mask.z));
			if (k >= 1f) match = null;
		}
	}
}

namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// Always succeeds with the point itself; Unity finds the nearest navmesh point within
			// maxDistance and can fail.
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	// Walks straight towards its destination at its speed, facing the way it goes, unless stopped.
	public class NavMeshAgent : Behaviour
	{
		Vector3 target;
		bool hasPath;
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool isStopped;

		public Vector3 destination
		{
			get { return hasPath ? target : transform.position; }
			set { target = value; hasPath = true; }
		}

		public float remainingDistance
		{
			get
			{
				if (!hasPath) return 0f;
				Vector3 d = target - transform.position;
				d.y = 0f;
				return d.magnitude;
			}
		}

		public void ResetPath() { hasPath = false; }

		internal override void EngineFrame()
		{
			if (!hasPath || isStopped || remainingDistance <= stoppingDistance) return;
			Vector3 flat = new Vector3(target.x, transform.position.y, target.z);
			Vector3 next = Vector3.MoveTowards(transform.position, flat, speed * Time.deltaTime);
			Vector3 step = next - transform.position;
			if (step.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(step);
			transform.position = next;
		}
	}
}
