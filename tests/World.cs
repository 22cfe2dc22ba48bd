using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the start joins it, on a fresh data folder, with fixed frames and a fixed random seed.
public class World
{
	public readonly string DataFolder;
	public readonly Commands Commands = new Commands();

	public World(string dataFolder = null)
	{
		DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
		Engine.Reset();
		PhotonNetwork.Reset();
		ResetStatics();
		UnityEngine.Random.InitState(7);
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Step();
	}

	// A new run of the program on the same data folder.
	public World Restart() { return new World(DataFolder); }

	static readonly System.Collections.Generic.Dictionary<FieldInfo, object> initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();

	// Static fields of the game start over from their first values, as in a new process.
	static void ResetStatics()
	{
		foreach (Type t in typeof(AuthManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, initial.TryGetValue(f, out object v) ? v : initial[f] = f.GetValue(null));
	}

	public string Do(params string[] lines) { return string.Concat(lines.Select(Commands.Execute)); }

	public void Wait(float seconds) { Engine.Run(seconds); }

	// The PlayFab stand-in's stored account of a user (Data, Statistics, Currency), read from the data folder.
	public JsonElement Account(string userName)
	{
		JsonElement accounts = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, "playfab.json"))).RootElement.GetProperty("Accounts");
		return accounts.EnumerateObject().Select(a => a.Value).First(a => a.GetProperty("Username").GetString() == userName);
	}

	public static T Get<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static string TextOf(string name) { return Commands.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

	// An active page or Text of that name.
	public static bool Shown(string name) { return Commands.Screen().Any(s => s == "page " + name || s.StartsWith(name + ": ")); }

	// What the action writes to the console.
	public static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { action(); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}
}
