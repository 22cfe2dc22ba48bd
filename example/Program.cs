using System;
using UnityEngine;

// The start: registers the four scenes, loads the boot scene and runs the player loop on typed commands.
public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Step();
		Commands commands = new Commands();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line);
			Console.Write(commands.Execute(line));
		}
	}
}
