using UnityEngine;

// The build's four scenes, registered as code that creates their objects with the inspector values the jobs need.
public static partial class Scenes
{
	public static void Register()
	{
		Prefabs.Build();
		Engine.RegisterScene(0, "Boot", Boot);
		Engine.RegisterScene(1, "Loading", Loading);
		Engine.RegisterScene(2, "MainMenu", MainMenu);
		Engine.RegisterScene(3, "Game", Game);
	}
}
