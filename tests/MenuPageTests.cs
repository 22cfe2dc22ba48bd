/*
 * Drives the main, store, loadout and settings pages with World's click and wait commands, then
 * checks both the on-screen texts and the account the backend stored in the data folder. Each test
 * starts from a registered or guest account made by AccountTests. Waits let the backend calls
 * finish before anything is read. Tests that call Restart run the program again on the same data
 * folder, to show that unlocks, selections and settings are kept.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuPageTests
{
	/// <summary>
	/// Reads the stored integer under Currency for the given code, so it shows what the backend
	/// saved rather than what the client displays.
	/// </summary>
	static int Backend(World w, string user, string currency)
	{
		return w.Account(user).GetProperty("Currency").GetProperty(currency).GetInt32();
	}

	static void AssertWeapon(string name, float damage, float range, float fireRate, float accuracy)
	{
		LoadoutPage lo = World.Get<LoadoutPage>();
		Assert.Equal(name, World.TextOf("WeaponNameText"));
		// Slider values are rounded to three places before the exact comparison, so a value such
		// as 0.8999999 still equals 0.9f.
		Assert.Equal(new[] { damage, range, fireRate, accuracy },
			new[] { lo.damageSlider.value, lo.rangeSlider.value, lo.fireRateSlider.value, lo.accuracySlider.value }.Select(v => (float)Math.Round(v, 3)));
	}

	[Fact]
	public void J6_MainPage_ShowsUserAndBalancesAndOpensEachPage()
	{
		World w = AccountTests.Registered("amy");
		UserManager.GetInstance().addVirtualCurrency("GM", 5);
		w.Wait(0.1f);
		// A registered account starts at level 1 with 2000 coins and 100 gems; the 5 added gems
		// give 105 once the wait lets the backend call finish.
		Assert.Equal(("amy", "1", "2000", "105"), (World.TextOf("UserNameText"), World.TextOf("UserLevelText"), World.TextOf("MainCoinText"), World.TextOf("MainGemText")));
		foreach ((string page, string back) in new[] { ("Store", "StoreBackButton"), ("Loadout", "LoadoutBackButton"), ("Setting", "SettingBackButton"), ("Multiplayer", "RegionBackButton") })
		{
			w.Do("click " + page + "Button");
			// Exactly one page line is expected, so the main page must be hidden while a sub-page
			// is open.
			Assert.Equal(new[] { "page " + page + "Page" }, Commands.Screen().Where(l => l.StartsWith("page ")));
			w.Do("click " + back);
			Assert.Equal(new[] { "page MainPage" }, Commands.Screen().Where(l => l.StartsWith("page ")));
		}
	}

	[Fact]
	public void J7_Store_TradesSixtyGemsForTwelveHundredCoins()
	{
		World w = AccountTests.Registered("ben");
		w.Do("click StoreButton", "click BuyCoinButton0");
		// BuyCoinButton0 trades 60 gems for 1200 coins: 100 - 60 = 40 gems and 2000 + 1200 = 3200
		// coins.
		Assert.Equal("Buy 1200 coin?", World.TextOf("ConfirmText"));
		// Clicked without running a frame: the loading popup shows until the backend answers.
		Commands.Find("YesButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Getting Coins...", World.TextOf("LoadingText"));
		w.Wait(0.1f);
		Assert.Equal(("40", "3200"), (World.TextOf("StoreGemText"), World.TextOf("StoreCoinText")));
		Assert.DoesNotContain("popup LoadingPopUp", Commands.Screen());
		// GM holds gems and CO holds coins in the stored account.
		Assert.Equal((40, 3200), (Backend(w, "ben", "GM"), Backend(w, "ben", "CO")));
	}

	[Theory]
	[InlineData(false, "BuyCoinButton2", "Not enough gem")]
	[InlineData(true, "BuyCoinButton0", "Must be logged in to buy Coins")]
	[InlineData(true, "BuyGemButton", "Must be logged in to buy Gems")]
	public void J7_Store_RefusesTooFewGemsAndGuests(bool guest, string button, string message)
	{
		// Guests start with 10 gems and 5000 coins, registered users with 100 and 2000; either way
		// both balances must stay unchanged.
		World w = guest ? AccountTests.Guest() : AccountTests.Registered("cid");
		w.Do("click StoreButton", "click " + button);
		// A guest gets the message straight away, so only the registered case passes through the
		// confirm popup.
		if (!guest) w.Do("click YesButton");
		w.Wait(0.1f);
		Assert.Equal(message, World.TextOf("MessageText"));
		Assert.Equal(guest ? "10" : "100", World.TextOf("StoreGemText"));
		Assert.Equal(guest ? "5000" : "2000", World.TextOf("StoreCoinText"));
	}

	[Fact]
	public void J8_Loadout_BrowsesWeaponTabsWithStatsAndWraps()
	{
		World w = AccountTests.Registered("dot");
		w.Do("click LoadoutButton");
		// Assault Rifle is the primary selected at start. Next goes to Shotgun, and the Next after
		// that wraps back to it.
		AssertWeapon("Assault Rifle", 10, 80, 0.9f, 0.7f);
		Assert.True(World.Shown("SelectedText"));
		w.Do("click NextButton");
		AssertWeapon("Shotgun", 40, 30, 0.2f, 0.2f);
		Assert.True(World.Shown("BuyButton"));
		w.Do("click NextButton");
		Assert.Equal("Assault Rifle", World.TextOf("WeaponNameText"));
		w.Do("click PrevButton");
		Assert.Equal("Shotgun", World.TextOf("WeaponNameText"));
		w.Do("click SecondaryTabButton");
		AssertWeapon("Pistol", 15, 50, 0.75f, 0.7f);
		w.Do("click PrevButton");
		// Prev from the first secondary, Pistol, wraps round to Revolver.
		AssertWeapon("Revolver", 30, 60, 0.4f, 0.6f);
	}

	[Fact]
	public void J8_CharacterTab_EnablesOnlyTheShownModelWithItsSkin()
	{
		World w = AccountTests.Registered("eda");
		CharacterManager cm = CharacterManager.GetInstance();
		w.Do("click LoadoutButton", "click CharacterTabButton");
		LoadoutPage lo = World.Get<LoadoutPage>();
		Assert.False(World.Shown("WeaponNameText"));
		// Steps through every character starting at the selected one and clicks Next after each
		// check; with 3 characters and selectedIndex 2 the order is 2, 0, 1.
		for (int k = 0; k < cm.allCharacters.Count; k++, w.Do("click NextButton"))
		{
			Character c = cm.allCharacters[(cm.selectedIndex + k) % cm.allCharacters.Count];
			// Single fails if no model, or more than one, is active.
			CharacterInfo model = lo.allCharacters.Single(m => m.gameObject.activeSelf);
			Assert.Same(lo.allCharacters[c.modelIndex], model);
			Assert.Equal(c.data.characterID, model.bodyRenderer.sharedMaterial.name);
			Assert.Equal((k == 0, k != 0), (World.Shown("SelectedText"), World.Shown("BuyButton")));
		}
	}

	[Fact]
	public void J8_Loadout_UnlockByAd_KeptAfterRestart_SelectIsSavedToBackend()
	{
		World w = AccountTests.Registered("fox");
		// The second primary is bought through an ad, which asks for no coins.
		w.Do("click LoadoutButton", "click NextButton", "click BuyButton");
		Assert.Equal("Buy Weapon", World.TextOf("ConfirmText"));
		w.Do("click YesButton", "wait 0.1");
		Assert.Equal((false, true), (World.Shown("BuyButton"), World.Shown("SelectButton")));
		// The wait lets the character unlock reach the backend before the restart.
		w.Do("click CharacterTabButton", "click NextButton", "click BuyButton", "click YesButton", "wait 1");
		w = w.Restart();
		// The wait gives the new run time to log in and load the saved data.
		w.Do("wait 3", "click LoadoutButton", "click NextButton");
		Assert.Equal((false, true), (World.Shown("BuyButton"), World.Shown("SelectButton")));
		w.Do("click SelectButton", "wait 1");
		Assert.True(World.Shown("SelectedText"));
		WeaponSaveData saved = JsonUtility.FromJson<WeaponSaveData>(AccountTests.Data(w, "fox", "UserWeaponData"));
		Assert.Equal("shotgun", saved.selectedWeapons.primarySelection);
		Assert.True(saved.allWeaponData.Single(d => d.weaponID == "shotgun").unlocked);
		w.Do("click CharacterTabButton", "click NextButton");
		Assert.Equal((false, true), (World.Shown("BuyButton"), World.Shown("SelectButton")));
	}

	[Fact]
	public void J8_Loadout_NoAdReady_GuestBuyShowsErrorAndStaysLocked()
	{
		World w = AccountTests.Guest();
		w.Do("click LoadoutButton", "click NextButton");
		// With no ad ready, buying gives an error and no confirm popup.
		Advertisement.Reset();
		w.Do("click BuyButton", "wait 0.1");
		Assert.DoesNotContain("popup ConfirmPopUp", Commands.Screen());
		Assert.Equal("Error!", World.TextOf("MessageText"));
		Assert.True(World.Shown("BuyButton"));
		Assert.False(WeaponManager.GetInstance().getWeaponInfo("shotgun").wepData.unlocked);
	}

	[Fact]
	public void J8_BuyWithCoins_TakesBackendCoinsAndRefusesUnlockedOrTooDear()
	{
		World w = AccountTests.Registered("gus");
		WeaponManager wm = WeaponManager.GetInstance();
		CharacterManager cm = CharacterManager.GetInstance();
		// The next character after the selected one, wrapping, so it is never the selected one.
		int other = (cm.selectedIndex + 1) % cm.allCharacters.Count;
		UserManager.GetInstance().addVirtualCurrency("CO", 500);
		w.Wait(0.1f);
		// Index 1 of the secondary list is Revolver, as the final check shows.
		Assert.True(wm.BuyWeapon(1, false));
		w.Wait(0.1f);
		Assert.True(cm.BuyCharacter(other));
		w.Wait(0.1f);
		// The revolver and the character together use up all 2500 coins.
		Assert.Equal(0, Backend(w, "gus", "CO"));
		// Shotgun is refused for lack of coins, the Assault Rifle because it is already unlocked,
		// and the character for the same reason.
		Assert.False(wm.BuyWeapon(1, true));
		Assert.False(wm.BuyWeapon(0, true));
		Assert.False(cm.BuyCharacter(other));
		Assert.Equal((false, true, true), (wm.getWeaponInfo("shotgun").wepData.unlocked, wm.getWeaponInfo("revolver").wepData.unlocked, cm.allCharacters[other].data.unlocked));
	}

	[Fact]
	public void J8_SpendBeyondBackendBalance_InsufficientFundsLeavesBalances()
	{
		World w = AccountTests.Registered("hal");
		// Taking 2001 from 2000 coins is refused, so the client value, the text and the backend
		// all stay at 2000.
		UserManager.GetInstance().removeVirtualCurrency("CO", 2001);
		w.Wait(0.1f);
		Assert.Equal(2000, UserManager.GetInstance().Coin);
		Assert.Equal("2000", World.TextOf("MainCoinText"));
		Assert.Equal(2000, Backend(w, "hal", "CO"));
	}

	[Fact]
	public void J9_Settings_ToggledAndStoredKeptAfterRestart()
	{
		World w = AccountTests.Registered("ivy");
		w.Do("click SettingButton");
		Assert.Equal(("ON", "ON"), (World.TextOf("SoundButton"), World.TextOf("MusicButton")));
		w.Do("click MusicButton", "choose SensitivitySlider 1.5", "choose CameraEffectDropdown 2");
		Assert.Equal(("ON", "OFF", "1.5"), (World.TextOf("SoundButton"), World.TextOf("MusicButton"), World.TextOf("SensitivityText")));
		w = w.Restart();
		w.Do("wait 3", "click SettingButton");
		Assert.Equal(("ON", "OFF", "1.5"), (World.TextOf("SoundButton"), World.TextOf("MusicButton"), World.TextOf("SensitivityText")));
		// The camera effect chosen before the restart is still selected.
		Assert.Equal(2, World.Get<SettingPage>().camEffect.value);
		w.Do("click SoundButton");
		Assert.Equal(("OFF", "OFF"), (World.TextOf("SoundButton"), World.TextOf("MusicButton")));
		// A one-shot plays the clip it is given, on a source muted as sound is now.
		AudioSource source = new GameObject("OneShot").AddComponent<AudioSource>();
		SoundManager.PlayOneShot(source, new AudioClip());
		// Sound is now OFF, so the source must be muted and still playing.
		Assert.True(source.isPlaying && source.mute);
	}
}
