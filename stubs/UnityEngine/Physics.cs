// Stand-in for UnityEngine physics: colliders, ray and box casts, CharacterController and Rigidbody motion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial(string name) { this.name = name; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public Vector3 ClosestPoint(Vector3 p)
		{
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}
		public bool Intersects(Bounds b)
		{
			return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		PhysicMaterial instance;

		// Reading material gives this collider's own copy, named "NAME (Instance)".
		public PhysicMaterial material
		{
			get
			{
				if (instance == null) instance = new PhysicMaterial((sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)");
				return instance;
			}
		}

		// The collider as a box in its own transform's space (center and half size, unscaled).
		internal abstract void LocalBox(out Vector3 center, out Vector3 half);

		internal virtual bool IsSphere(out Vector3 center, out float radius) { center = Vector3.zero; radius = 0f; return false; }

		public Bounds bounds
		{
			get
			{
				if (IsSphere(out Vector3 c, out float r)) return new Bounds(c, Vector3.one * (2f * r));
				LocalBox(out Vector3 lc, out Vector3 half);
				Vector3 h = WorldHalf(half);
				Quaternion q = transform.rotation;
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
				Vector3 e = new Vector3(
					Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
					Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
					Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
				return new Bounds(transform.TransformPoint(lc), e * 2f);
			}
		}

		// Half sizes scaled into world units, along the collider's own axes.
		Vector3 WorldHalf(Vector3 half)
		{
			Vector3 s = transform.lossyScale;
			return new Vector3(Mathf.Abs(half.x * s.x), Mathf.Abs(half.y * s.y), Mathf.Abs(half.z * s.z));
		}

		// Distance along the ray to this collider grown by `grow` (a cast shape's half extents in world space); false when the origin is inside.
		internal bool Cast(Vector3 origin, Vector3 dir, float grow, Quaternion castRotation, Vector3 castHalf, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (IsSphere(out Vector3 c, out float r))
			{
				r += grow;
				Vector3 m = origin - c;
				float b = Vector3.Dot(m, dir), cc = Vector3.Dot(m, m) - r * r;
				if (cc <= 0f) return false;
				float disc = b * b - cc;
				if (b > 0f || disc < 0f) return false;
				distance = -b - Mathf.Sqrt(disc);
				normal = (origin + dir * distance - c).normalized;
				return true;
			}
			LocalBox(out Vector3 lc, out Vector3 half);
			Quaternion q = transform.rotation;
			Quaternion inv = Quaternion.Inverse(q);
			Vector3 h = WorldHalf(half);
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			for (int i = 0; i < 3; i++)
			{
				Vector3 a = q * axes[i];
				float extra = 0f;
				for (int j = 0; j < 3; j++) extra += Mathf.Abs(Vector3.Dot(a, castRotation * axes[j])) * castHalf[j];
				h[i] += extra;
			}
			Vector3 o = inv * (origin - transform.TransformPoint(lc));
			Vector3 d = inv * dir;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (Mathf.Abs(o[i]) > h[i] + 1e-4f) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Mathf.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0f) return false;
			distance = tmin;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1f : 1f;
			normal = q * n;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 half) { c = center; half = size * 0.5f; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void LocalBox(out Vector3 c, out Vector3 half) { c = center; half = Vector3.one * radius; }
		internal override bool IsSphere(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return true;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center = new Vector3(0f, 1f, 0f);
		public float height = 2f;
		public float radius = 0.5f;
		public bool isGrounded { get; private set; }

		internal override void LocalBox(out Vector3 c, out Vector3 half) { c = center; half = new Vector3(radius, height * 0.5f, radius); }

		// Moves by `motion`; a downward move stops on the first collider under the feet, which makes it grounded.
		public void Move(Vector3 motion)
		{
			// Unlike Unity's CharacterController.Move, which returns CollisionFlags and slides
			// against colliders in every direction, this stub returns nothing. It moves
			// horizontally and upward with no collision at all, and only casts down from just
			// above the feet to find ground.
			Vector3 feet = transform.TransformPoint(center) - Vector3.up * (height * 0.5f * transform.lossyScale.y);
			Vector3 horizontal = new Vector3(motion.x, 0f, motion.z);
			transform.position += horizontal;
			feet += horizontal;
			float down = Mathf.Max(0f, -motion.y);
			isGrounded = false;
			RaycastHit hit;
			if (motion.y <= 0f && Physics.CastIgnoring(this, feet + Vector3.up * 0.3f, Vector3.down, out hit, 0.3f + down + 0.02f))
			{
				isGrounded = true;
				transform.position += Vector3.up * (hit.point.y - feet.y);
			}
			else transform.position += Vector3.up * motion.y;
		}

		public bool SimpleMove(Vector3 speed)
		{
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime + Vector3.down * (9.81f * Time.deltaTime));
			return isGrounded;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		/// <summary>
		/// Unlike Unity's Rigidbody, which applies gravity by default and resolves collisions, this
		/// stub's fixed step only moves the transform by velocity.
		/// </summary>
		internal override void EngineFixedStep()
		{
			transform.position += velocity * Time.fixedDeltaTime;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static IEnumerable<Collider> Candidates(int layerMask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		static bool Nearest(IEnumerable<Collider> colliders, Vector3 origin, Vector3 direction, float maxDistance, Quaternion rot, Vector3 half, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			float grow = Mathf.Max(half.x, Mathf.Max(half.y, half.z));
			foreach (Collider c in colliders)
				if (c.Cast(origin, dir, grow, rot, half, out float d, out Vector3 n) && d <= maxDistance && (!found || d < hit.distance))
				{
					found = true;
					Vector3 p = origin + dir * d;
					if (half != Vector3.zero) p = c.bounds.ClosestPoint(p);
					hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
				}
			return found;
		}

		internal static bool CastIgnoring(Collider self, Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Nearest(Candidates(DefaultRaycastLayers).Where(c => c != self && !c.isTrigger && c.gameObject != self.gameObject),
				origin, direction, maxDistance, Quaternion.identity, Vector3.zero, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Candidates(layerMask), origin, direction, maxDistance, Quaternion.identity, Vector3.zero, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation,
			float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// Unity sweeps the box exactly. This stub instead widens each box collider by the cast
			// box's projection, widens each sphere by the box's largest half extent, and moves the
			// hit point onto the target's axis-aligned bounds.
			return Nearest(Candidates(layerMask), center, direction, maxDistance, orientation, halfExtents, out hitInfo);
		}
	}
}
