/*
 * Drives the game through a World harness: each test builds a fresh world and sends text commands
 * such as "type", "click" and "wait" to its UI. It then checks what the screen shows
 * (World.TextOf, Commands.Screen), what the singleton managers hold, and what the backend account
 * stores (World.Account, read by Data and Stat). The static helpers build the usual starting
 * states: a registered user on the main page, a guest, and a user who registered and then logged
 * out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class AccountTests
{
	// A new user registered from the home page, now on the main page.
	internal static World Registered(string name)
	{
		// The first wait lets boot reach the home page before its fields are typed into; the
		// closing "wait 2" gives registration time to open the main page.
		World w = new World();
		w.Wait(2);
		w.Do("type UserNameField " + name, "type PasswordField secret1", "type EmailField " + name + "@mail.com", "click RegisterButton", "wait 2");
		return w;
	}

	internal static World Guest()
	{
		World w = new World();
		w.Do("wait 2", "click GuestButton", "wait 2");
		return w;
	}

	static World LoggedOut(string name)
	{
		// Logging out leaves the name registered on the backend, so a test can register or log in
		// with it again.
		World w = Registered(name);
		w.Do("click SettingButton", "click LogOutButton");
		return w;
	}

	internal static string Data(World w, string user, string key)
	{
		// Values under the account's Data are JSON strings, which the tests parse with JsonUtility
		// into the game's save types.
		return w.Account(user).GetProperty("Data").GetProperty(key).GetString();
	}

	static int Stat(World w, string user, string name)
	{
		return w.Account(user).GetProperty("Statistics").GetProperty(name).GetInt32();
	}

	static void OnHomePageWithPopUp(string message)
	{
		List<string> screen = Commands.Screen();
		Assert.Contains("page HomePage", screen);
		Assert.DoesNotContain("page MainPage", screen);
		// Contains on a string is a substring check, so the pop-up text may carry more than the
		// given message.
		Assert.Contains(message, World.TextOf("MessageText"));
	}

	[Fact]
	public void J2_Register_ShowsMainPageAndBackendHoldsNewPlayer()
	{
		World w = Registered("ann");
		Assert.Equal("ann", World.TextOf("UserNameText"));
		Assert.Equal("1", World.TextOf("UserLevelText"));
		Assert.Equal("2000", World.TextOf("MainCoinText"));
		Assert.Equal("100", World.TextOf("MainGemText"));
		WeaponSaveData weapons = JsonUtility.FromJson<WeaponSaveData>(Data(w, "ann", "UserWeaponData"));
		// The sequence compare is ordered: rifle must come before pistol in allWeaponData, and no
		// other weapon may be unlocked.
		Assert.Equal(new[] { "rifle", "pistol" }, weapons.allWeaponData.Where(d => d.unlocked).Select(d => d.weaponID));
		Assert.Equal(("rifle", "pistol"), (weapons.selectedWeapons.primarySelection, weapons.selectedWeapons.secondarySelection));
		CharacterSaveData characters = JsonUtility.FromJson<CharacterSaveData>(Data(w, "ann", "UserCharacterData"));
		// Single fails unless exactly one character is unlocked, and that one must be the selected
		// character.
		Assert.Equal(characters.selectedCharacter, characters.allCharacters.Single(c => c.unlocked).characterID);
	}

	[Fact]
	public void J2_RegisterTakenNameOrEmptyPassword_ShowsBackendMessage()
	{
		World w = LoggedOut("bob");
		w.Do("type UserNameField bob", "type PasswordField secret1", "type EmailField bob2@mail.com", "click RegisterButton", "wait 1");
		OnHomePageWithPopUp("Username not available");
		// The OK button closes the first pop-up before the form is reused; "type PasswordField"
		// with no text leaves the password empty.
		w.Do("click OkButton", "type UserNameField bea", "type PasswordField", "type EmailField bea@mail.com", "click RegisterButton", "wait 1");
		OnHomePageWithPopUp("Password must be between 6 and 100 characters.");
	}

	[Fact]
	public void J3_LogIn_ShowsMainPageWithBackendBalances()
	{
		World w = LoggedOut("cal");
		// The backend's balance changes while logged out (the session is still cal's), as from another device.
		PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = "GM", Amount = 5 }, null, null);
		w.Do("type UserNameField cal", "type PasswordField secret1", "click LoginButton", "wait 2");
		Assert.Contains("page MainPage", Commands.Screen());
		Assert.Equal("cal", World.TextOf("UserNameText"));
		// The 100 gems a new user starts with plus the 5 added while logged out give 105; coins
		// stay at 2000.
		Assert.Equal("105", World.TextOf("MainGemText"));
		Assert.Equal("2000", World.TextOf("MainCoinText"));
	}

	[Fact]
	public void J3_LogInWrongPassword_ShowsPopUp()
	{
		World w = LoggedOut("dan");
		w.Do("type UserNameField dan", "type PasswordField wrong99", "click LoginButton", "wait 1");
		OnHomePageWithPopUp("Invalid username or password");
	}

	[Fact]
	public void J3_Restart_QuickLogsInSavedUser()
	{
		World first = Registered("eve");
		// The saved user holds no password.
		Assert.DoesNotContain("secret1", System.IO.File.ReadAllText(System.IO.Path.Combine(first.DataFolder, "playerprefs.json")));
		// The restarted world keeps the same data folder, so the saved user is found and logged in
		// without typing.
		World w = first.Restart();
		w.Wait(3);
		Assert.Contains("page MainPage", Commands.Screen());
		Assert.Equal("eve", World.TextOf("UserNameText"));
	}

	[Fact]
	public void J4_Guest_GetsCoinsGemsDefaultWeaponsAndOneCharacter()
	{
		Guest();
		Assert.Matches(new Regex("^Guest[0-9]{5}$"), World.TextOf("UserNameText"));
		Assert.Equal("5000", World.TextOf("MainCoinText"));
		Assert.Equal("10", World.TextOf("MainGemText"));
		WeaponManager wm = WeaponManager.GetInstance();
		Assert.Equal(new[] { "rifle", "pistol" }, wm.primaryWeapons.Concat(wm.secondaryWeapons).Where(i => i.wepData.unlocked).Select(i => i.wepData.weaponID));
		Assert.Single(CharacterManager.GetInstance().allCharacters, c => c.data.unlocked);
	}

	[Fact]
	public void J5_LogOut_ShowsHomePageAndNextUserSeesOwnUnlocks()
	{
		World w = Registered("fay");
		// Next and Buy unlock a second weapon for fay, which the check on gil below must not see.
		w.Do("click LoadoutButton", "click NextButton", "click BuyButton", "click YesButton", "click SelectButton", "wait 1", "click LoadoutBackButton");
		w.Do("click SettingButton", "click LogOutButton");
		Assert.Contains("page HomePage", Commands.Screen());
		w.Do("type UserNameField gil", "type PasswordField secret1", "type EmailField gil@mail.com", "click RegisterButton", "wait 2");
		Assert.Equal("gil", World.TextOf("UserNameText"));
		Assert.False(WeaponManager.GetInstance().getWeaponInfo("shotgun").wepData.unlocked);
		Assert.Single(CharacterManager.GetInstance().allCharacters, c => c.data.unlocked);
	}

	[Fact]
	public void J10_SaveDataWithinHalfSecond_ReachesBackendAsOneWrite()
	{
		World w = Registered("hal");
		UserManager um = UserManager.GetInstance();
		CharacterManager cm = CharacterManager.GetInstance();
		// The next index wraps around, so it differs from the selected one whenever there are at
		// least two characters.
		int other = (cm.selectedIndex + 1) % cm.allCharacters.Count;
		WeaponManager.GetInstance().Beta_Unlock(1, true);
		cm.Beta_Unlock(other);
		// This lets the saves caused by the two unlocks land before the baseline is taken, so they
		// are not counted as writes.
		w.Wait(0.1f);
		string last = w.Account("hal").GetProperty("Data").ToString();
		List<int> writes = new List<int>();
		int frame = 0;
		void Run(int frames)
		{
			for (int i = 0; i < frames; i++, frame++)
			{
				Engine.Step();
				string now = w.Account("hal").GetProperty("Data").ToString();
				// A write is recorded as the one-based step at which the account's Data text
				// changed.
				if (now != last) writes.Add(frame + 1);
				last = now;
			}
		}
		um.XP = 1200;
		um.SaveData(SaveType.STATS);
		Run(24);
		WeaponManager.GetInstance().SelectWeapon(1, true);
		Run(24);
		cm.SelectCharacter(other);
		Run(60);
		// Saves are asked for at steps 0, 24 and 48, each less than 30 steps after the one before.
		// A single write at step 78 (48 + 30) means each request restarts the wait, and the
		// asserts below show that the one write carries all three changes.
		Assert.Equal(new[] { 48 + 30 }, writes);
		Assert.Equal(1200, JsonUtility.FromJson<PlayerStatData>(Data(w, "hal", "UserStatData")).XP);
		Assert.Equal("shotgun", JsonUtility.FromJson<WeaponSaveData>(Data(w, "hal", "UserWeaponData")).selectedWeapons.primarySelection);
		Assert.Equal(cm.allCharacters[other].data.characterID, JsonUtility.FromJson<CharacterSaveData>(Data(w, "hal", "UserCharacterData")).selectedCharacter);
	}

	[Fact]
	public void J10_UpdateStats_WritesXpKillsAndDeaths()
	{
		World w = Registered("ida");
		UserManager um = UserManager.GetInstance();
		(um.XP, um.KillCount, um.DeathCount) = (1500, 3, 2);
		// The stats go to the account's Statistics, read by Stat, not to its Data.
		um.UpdateStats(false);
		w.Wait(0.1f);
		Assert.Equal((1500, 3, 2), (Stat(w, "ida", "XP"), Stat(w, "ida", "KillCount"), Stat(w, "ida", "DeathCount")));
	}

	[Fact]
	public void J10_Level_FollowsXpCurveAndShowsAfterReload()
	{
		World w = Registered("jay");
		UserManager um = UserManager.GetInstance();
		// needed[L-1] is the total XP at which level L becomes L+1. For L = 2: 2999 XP is level 2
		// and 3000 XP is level 3.
		int[] needed = { 1000, 3000, 6000, 10000 };
		for (int level = 1; level <= needed.Length; level++)
		{
			Assert.Equal(needed[level - 1], um.XpRequiredForNextLevel(level));
			Assert.Equal(level, um.GetLevelForExperience(needed[level - 1] - 1));
			Assert.Equal(level + 1, um.GetLevelForExperience(needed[level - 1]));
		}
		// At 3000 XP the level is 3, so the main page shows "3" after the reload and the next
		// threshold is 6000.
		um.XP = 3000;
		um.UpdateStats(false);
		w = w.Restart();
		w.Wait(3);
		Assert.Equal("3", World.TextOf("UserLevelText"));
		Assert.Equal(6000, UserManager.GetInstance().XpRequiredForNextLevel());
	}
}
