// Stand-in for UnityEngine: time, input, logging, prefs, JSON, resources, scenes, attributes, audio and render placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		/// <summary>
		/// deltaTime and fixedDeltaTime are both pinned to 1/60 s and time is frameCount times 1/60
		/// (frame 120 reads 2 s); in Unity deltaTime follows real frame duration and fixedDeltaTime
		/// defaults to 0.02 s.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float fixedDeltaTime { get { return Engine.FrameTime; } }
		public static int frameCount { get; private set; }
		internal static void Advance() { frameCount++; time = frameCount * Engine.FrameTime; }
		internal static void Reset() { frameCount = 0; time = 0f; }
	}

	public enum KeyCode { A, D, E, M, S, W, Alpha1, Alpha2, LeftShift, Mouse1 }

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static readonly HashSet<string> pressedNow = new HashSet<string>();
		static readonly HashSet<string> releasedNow = new HashSet<string>();

		// The start's `key`/`axis` commands: a key or button goes down or up; down/up read true for the next frame only.
		public static void SetKey(string name, bool pressed)
		{
			if (pressed) { held.Add(name); pressedNow.Add(name); }
			else { held.Remove(name); releasedNow.Add(name); }
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			down.UnionWith(pressedNow); up.UnionWith(releasedNow);
			pressedNow.Clear(); releasedNow.Clear();
		}

		internal static void Reset() { axes.Clear(); held.Clear(); down.Clear(); up.Clear(); pressedNow.Clear(); releasedNow.Clear(); }

		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key.ToString()); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
	}

	public static class Screen
	{
		/// <summary>
		/// These are settable, with defaults of 1280 by 720; in Unity width and height are
		/// read-only and report the actual window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Engine.DataFolder, "playerprefs.json");
				if (values == null || file != path)
				{
					file = path;
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every set rewrites the JSON file at once, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or a normal quit.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}

		internal static void Reset() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	// JSON over public and [SerializeField] fields, as Unity's serializer; properties are left out.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
		};

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			info.Properties.Clear();
			foreach (FieldInfo f in Cloner.Serialized(info.Type))
			{
				JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = o => f.GetValue(o);
				p.Set = (o, v) => f.SetValue(o, v);
				info.Properties.Add(p);
			}
		}

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.GetResource(path); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class PropertyAttribute : Attribute { }

	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute() { }
		public SpaceAttribute(float height) { }
	}

	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

	public class HideInInspector : Attribute { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Nothing is played and isPlaying stays true after a non-null clip, whereas in Unity it
		/// turns false once the clip finishes.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip oneShot) { isPlaying = oneShot != null; }
	}

	public class Sprite : Object { }

	public class Material : Object { }

	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }

		// Read as a copy, as Unity does, so a change must be assigned back.
		public Material[] materials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }

		// Replaces the first material.
		public Material material
		{
			set
			{
				Material[] m = shared.Length > 0 ? materials : new Material[1];
				m[0] = value;
				shared = m;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }

		// A perspective ray through the screen point from the camera's position.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			float x = (pos.x / Screen.width * 2f - 1f) * h * aspect;
			float y = (pos.y / Screen.height * 2f - 1f) * h;
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }

		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.currentScene }; }

		internal static void RaiseLoaded(int index)
		{
			if (sceneLoaded != null) sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Reset() { sceneLoaded = null; }
	}
}
