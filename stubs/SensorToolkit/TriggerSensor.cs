// Stand-in for SensorToolkit: TriggerSensor detects the objects whose colliders overlap its own trigger collider.
using System.Collections.Generic;
using UnityEngine;

namespace SensorToolkit
{
	public class TriggerSensor : MonoBehaviour
	{
		public LayerMask DetectsOnLayers = ~0;

		readonly List<GameObject> detected = new List<GameObject>();

		// Refreshes the detected list now; the engine also calls it every physics step.
		public void Pulse()
		{
			detected.Clear();
			Collider own = GetComponent<Collider>();
			if (!own || !own.enabled) return;
			Bounds area = own.bounds;
			foreach (Collider other in FindObjectsOfType<Collider>())
			{
				GameObject go = other.gameObject;
				if (!other.enabled || go == gameObject || detected.Contains(go) || (DetectsOnLayers.value & (1 << go.layer)) == 0) continue;
				if (own is SphereCollider ? SphereTouches(area, other.bounds) : area.Intersects(other.bounds)) detected.Add(go);
			}
		}

		// The sphere's bounds share its centre, and their extents are its world radius.
		static bool SphereTouches(Bounds sphere, Bounds box)
		{
			return (box.ClosestPoint(sphere.center) - sphere.center).sqrMagnitude <= sphere.extents.x * sphere.extents.x;
		}

		internal override void EngineFixedStep() { Pulse(); }

		List<GameObject> Detected()
		{
			detected.RemoveAll(go => !go || !go.activeInHierarchy);
			return detected;
		}

		public int GetDetectedCount() { return Detected().Count; }

		public bool IsDetected(GameObject go) { return Detected().Contains(go); }

		public List<T> GetDetectedComponent<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Detected())
			{
				T c = go.GetComponent<T>();
				if (c) found.Add(c);
			}
			return found;
		}

		public GameObject GetNearest()
		{
			GameObject nearest = null;
			float best = float.MaxValue;
			foreach (GameObject go in Detected())
			{
				float d = (go.transform.position - transform.position).sqrMagnitude;
				if (d < best) { best = d; nearest = go; }
			}
			return nearest;
		}
	}
}

namespace SensorToolkit.Example
{
	internal static class ExampleScripts { }
}
