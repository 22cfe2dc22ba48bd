using UnityEngine;

// Into a match as a person gets there: guest, the given menu steps, multiplayer, a region, create a match of this mode, spawn.
public static class Match
{
	public static World Start(int mode = 1, params string[] menuSteps)
	{
		World w = AccountTests.Guest();
		w.Do(menuSteps);
		w.Do("click MultiplayerButton", "click RegionButton1", "wait 0.2",
			"click OpenCreateMatchButton", "choose ModeDropdown " + mode, "click CreateButton", "wait 0.5", "click SpawnButton", "wait 0.5");
		return w;
	}
}
