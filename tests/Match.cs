using UnityEngine;

// Into a match as a person gets there: guest, multiplayer, a region, create a match of this mode, spawn.
public static class Match
{
	public static World Start(int mode = 1)
	{
		World w = new World();
		w.Do("wait 2", "click GuestButton", "wait 2", "click MultiplayerButton", "click RegionButton1", "wait 0.2",
			"click OpenCreateMatchButton", "choose ModeDropdown " + mode, "click CreateButton", "wait 0.5", "click SpawnButton", "wait 0.5");
		return w;
	}
}
