// Stand-in for UnityEngine: Object, GameObject, Component, Behaviour and MonoBehaviour with their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return id; }

		static bool IsNull(Object o) { return o is null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		/// <summary>
		/// Only a GameObject original works here because the clone is cast to GameObject; Unity
		/// also accepts a component and then clones its whole GameObject.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T clone = (T)Cloner.Clone(original, false);
			Transform t = ((GameObject)(Object)clone).transform;
			t.position = position;
			t.rotation = rotation;
			Cloner.Wake();
			return clone;
		}

		public static void Destroy(Object obj)
		{
			if (obj && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go) go.DestroyGameObject();
			else ((Component)obj).DestroyComponent();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			IEnumerable<Object> all = typeof(Component).IsAssignableFrom(typeof(T))
				? Engine.components.Where(c => c.Live())
				: Engine.objects.Where(g => g && g.activeInHierarchy && !g.IsAsset).Cast<Object>();
			return all.OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool asset;
		internal bool dontDestroy;
		bool active = true;
		Transform tr;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type trType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			tr = (Transform)Activator.CreateInstance(trType);
			Attach(tr);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		internal bool IsAsset { get { return tr.root.gameObject.asset; } }

		void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			Engine.components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (Engine.loading > 0 || IsAsset) Engine.pendingAwake.Add(c);
			else if (activeInHierarchy) c.Wake();
			return c;
		}

		public T GetComponent<T>() { return comps.Where(c => c).OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return comps.Where(c => c).OfType<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(tr, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children.ToArray()) Collect(child, found, includeInactive);
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (IsAsset || Engine.pendingAwake.Any(c => c.gameObject == this)) return;
			if (!was && activeInHierarchy) Activate();
			else if (was && !activeInHierarchy) Deactivate();
		}

		// Awake and OnEnable for every component that has just become active in the hierarchy.
		internal void Activate()
		{
			if (!activeInHierarchy || IsAsset) return;
			foreach (Component c in comps.ToArray()) if (c) c.Wake();
			foreach (Transform child in tr.children.ToArray()) child.gameObject.Activate();
		}

		void Deactivate()
		{
			foreach (Component c in comps.ToArray()) if (c) c.Sleep();
			foreach (Transform child in tr.children.ToArray()) if (child.gameObject.active) child.gameObject.Deactivate();
		}

		internal void DestroyGameObject()
		{
			if (destroyed) return;
			foreach (Transform child in tr.children.ToArray()) child.gameObject.DestroyGameObject();
			foreach (Component c in comps.ToArray()) if (!(c is Transform)) c.DestroyComponent();
			if (tr.parent != null) tr.parent.children.Remove(tr);
			tr.destroyed = true;
			Engine.components.Remove(tr);
			destroyed = true;
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// Any string is compared as is, whereas Unity logs an error when the tag has not been
		/// defined in its tag manager.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		internal bool awoken;
		internal bool enabledCalled;

		internal bool Live() { return !destroyed && go.activeInHierarchy && !go.IsAsset && (!(this is Behaviour b) || b.enabled); }

		internal virtual void EngineFixedStep() { }
		internal virtual void EngineFrame() { }

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				if (this is MonoBehaviour) Engine.Send(this, "Awake");
			}
			if (!destroyed && this is Behaviour b && b.enabled && !enabledCalled && go.activeInHierarchy)
			{
				enabledCalled = true;
				if (this is MonoBehaviour) Engine.Send(this, "OnEnable");
			}
		}

		internal void Sleep()
		{
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
			if (!enabledCalled) return;
			enabledCalled = false;
			if (this is MonoBehaviour) Engine.Send(this, "OnDisable");
		}

		internal void DestroyComponent()
		{
			if (destroyed) return;
			Sleep();
			if (awoken && this is MonoBehaviour) Engine.Send(this, "OnDestroy");
			destroyed = true;
			go.comps.Remove(this);
			Engine.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (destroyed || !go.activeInHierarchy || go.IsAsset || !awoken) return;
				if (value) Wake();
				else if (enabledCalled)
				{
					enabledCalled = false;
					if (this is MonoBehaviour) Engine.Send(this, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return !destroyed && isEnabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal class Timer { public string method; public float due; }
		internal readonly List<Timer> timers = new List<Timer>();

		public void Invoke(string methodName, float time) { timers.Add(new Timer { method = methodName, due = Time.time + time }); }

		public void CancelInvoke(string methodName) { timers.RemoveAll(t => t.method == methodName); }

		public Coroutine StartCoroutine(string methodName)
		{
			if (!(Engine.FindMethod(GetType(), methodName)?.Invoke(this, null) is IEnumerator routine)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			Engine.coroutines.Add(co);
			co.Tick();
			return co;
		}

		public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
		public void StopAllCoroutines() { Stop(c => true); }

		void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this && which(c)).ToArray()) c.Finish();
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool atEndOfFrame;
		internal bool done;
		internal int tickedFrame = -1;
		float resumeAt;
		CustomYieldInstruction waitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Finish()
		{
			done = true;
			Engine.coroutines.Remove(this);
		}

		internal void Tick()
		{
			if (done) return;
			if (!owner || !owner.gameObject.activeInHierarchy) { Finish(); return; }
			if (Time.time < resumeAt - 0.0001f) return;
			if (waitingOn != null && waitingOn.MoveNext()) return;
			waitingOn = null;
			atEndOfFrame = false;
			tickedFrame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { Finish(); return; }
			object current = routine.Current;
			// A yielded Coroutine matches none of these checks and resumes on the next frame like
			// a yielded null, whereas Unity waits for that nested coroutine to finish.
			if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
			else if (current is WaitForEndOfFrame) atEndOfFrame = true;
			else if (current is CustomYieldInstruction y) waitingOn = y.keepWaiting ? y : null;
		}
	}
}
