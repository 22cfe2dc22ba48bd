// Stand-in for Unity's player loop: scenes, fixed frames, deferred calls, messages and resources (the part the start drives).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static List<Action> later = new List<Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Component> pendingAwake = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int loading;
		static int sceneToLoad = -1;
		internal static int currentScene = -1;

		public static string DataFolder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.CurrentDirectory, "data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Later(Action a) { later.Add(a); }

		public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		internal static Object GetResource(string path) { return resources.TryGetValue(path, out Object o) ? o : null; }


		// A GameObject that is an asset: it is never updated and its components are not awoken; Instantiate clones it into the scene.
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.asset = true;
			return go;
		}

		// Builds objects with their inspector values set before any Awake runs, as a scene or prefab would.
		public static void Build(Action build)
		{
			loading++;
			try { build(); }
			finally { loading--; }
			if (loading == 0) AwakePending();
		}

		internal static void AwakePending()
		{
			while (pendingAwake.Count > 0)
			{
				Component c = pendingAwake[0];
				pendingAwake.RemoveAt(0);
				if (c) c.gameObject.Activate();
			}
		}

		public static void Broadcast(string method, params object[] args)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && mb && mb.isActiveAndEnabled && !mb.gameObject.IsAsset) Send(mb, method, args);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
			methods[(type, name)] = found;
			return found;
		}

		internal static void Send(Component target, string method, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method);
			if (m == null || (m.GetParameters().Length != 0 && m.GetParameters().Length != args.Length)) return;
			object[] pars = m.GetParameters().Length == 0 ? null : args;
			try { m.Invoke(target, pars); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		public static void LoadScene(int index) { sceneToLoad = index; }

		static void DoLoadScene()
		{
			int index = sceneToLoad;
			sceneToLoad = -1;
			if (!scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
			foreach (GameObject go in objects.ToArray())
				if (go && go.transform.parent == null && !go.IsAsset && !go.dontDestroy) Object.DestroyImmediate(go);
			currentScene = index;
			Build(scenes[index]);
			SceneManagement.SceneManager.RaiseLoaded(index);
		}

		/// <summary>
		/// Every step advances time by exactly 1/60 s and runs FixedUpdate once per component
		/// before Update, whereas Unity takes time from the real clock and runs FixedUpdate zero or
		/// more times per frame to keep pace with its fixed timestep.
		/// </summary>
		public static void Step()
		{
			if (sceneToLoad >= 0) DoLoadScene();
			Time.Advance();
			Input.BeginFrame();
			List<Action> now = later;
			later = new List<Action>();
			foreach (Action a in now) Call(a);
			Component[] live = components.Where(c => c is Behaviour b && b.isActiveAndEnabled && !c.gameObject.IsAsset).ToArray();
			foreach (Component c in live)
				if (c is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
			foreach (Component c in live) if (c.Live()) { if (c is MonoBehaviour) Send(c, "FixedUpdate"); }
			foreach (Component c in components.ToArray()) if (c.Live()) c.EngineFixedStep();
			foreach (Component c in live) if (c.Live() && c is MonoBehaviour) Send(c, "Update");
			RunCoroutines(false);
			Timers();
			foreach (Component c in components.ToArray()) if (c.Live()) c.EngineFrame();
			foreach (Component c in live) if (c.Live() && c is MonoBehaviour) Send(c, "LateUpdate");
			RunCoroutines(true);
			foreach (Object o in pendingDestroy.ToArray()) Object.DestroyImmediate(o);
			pendingDestroy.Clear();
			if (sceneToLoad >= 0) DoLoadScene();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Step();
		}

		static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Timers()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && mb && !mb.gameObject.IsAsset)
					foreach (MonoBehaviour.Timer t in mb.timers.ToArray())
						if (Time.time >= t.due - 0.0001f)
						{
							mb.timers.Remove(t);
							Send(mb, t.method);
						}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.atEndOfFrame == endOfFrame && (endOfFrame || co.tickedFrame != Time.frameCount)) co.Tick();
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) Object.DestroyImmediate(go);
			objects.Clear();
			components.Clear();
			pendingAwake.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			later.Clear();
			scenes.Clear();
			resources.Clear();
			sceneToLoad = -1;
			currentScene = -1;
			loading = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			SceneManagement.SceneManager.Reset();
		}
	}
}
