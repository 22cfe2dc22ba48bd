using System;
using System.IO;
using PlayFab;
using Xunit;

public class BootTests
{
	[Fact]
	public void J1_Boot_LogsInDeviceLoadsGunDataAndOpensHomePage()
	{
		World w = new World();
		// The catalog's inspector values differ from the title data, which must replace them.
		WeaponManager.GetInstance().getWeaponInfo("shotgun").GunData = new gunData();
		w.Wait(2);
		Assert.Contains(PlayFabSettings.DeviceUniqueIdentifier, File.ReadAllText(Path.Combine(w.DataFolder, "playfab.json")));
		gunData shotgun = WeaponManager.GetInstance().getWeaponInfo("shotgun").GunData;
		Assert.Equal(3000, shotgun.weaponCost);
		Assert.Equal(8, shotgun.pelletCount);
		Assert.Null(World.Get<BootScreen>());
		Assert.Contains("page HomePage", Commands.Screen());
		Assert.Equal("User name", World.TextOf("UserNameLabel"));
	}

	[Fact]
	public void J1_OldVersion_ShowsMessageAndKeepsBootScene()
	{
		World w = new World();
		// Read only when the title data answers, two frames after AuthManager.Start.
		World.Get<AuthManager>().GameVersion = "0.02";
		w.Wait(2);
		Assert.Equal("A new version is out. Please update the game.", World.TextOf("BootMessage"));
		Assert.Null(World.Get<MainMenu>());
		Assert.Null(World.Get<LoadingScreen>());
	}

	[Fact]
	public void J1_TitleDataRefused_ShowsBackendMessage()
	{
		World w = new World();
		// The device session belongs to the first data folder; the title data request then finds no session.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", w.DataFolder + "-other");
		w.Wait(2);
		Assert.Equal("Must be logged in to call this method", World.TextOf("BootMessage"));
		Assert.Null(World.Get<MainMenu>());
	}
}
