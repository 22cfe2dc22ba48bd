using UnityEngine;

// The build's four scenes (0 Boot, 1 Loading, 2 MainMenu, 3 Game), registered as code that creates their objects with the inspector values the jobs need.
public static partial class Scenes
{
	public static void Register()
	{
		Prefabs.Build();
		Engine.RegisterScene(0, Boot);
		Engine.RegisterScene(1, Loading);
		Engine.RegisterScene(2, MainMenu);
		Engine.RegisterScene(3, Game);
	}
}
