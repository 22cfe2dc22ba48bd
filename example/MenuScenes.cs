/*
 * Builds the boot, loading and main-menu scenes in code. Boot puts the managers on one Managers
 * object, fills WeaponManager with four guns, and fills CharacterManager with one character per
 * model and skin from Models. MainMenu creates each menu page through Page, which also records it
 * in the menu's page list. It then wires buttons to page methods with lambdas. Loops copy the loop
 * index into a local so each button's lambda keeps its own value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Menu = MainMenu;

// Scenes 0 (boot: the managers kept for the whole run, with the weapon and character catalog), 1 (loading) and 2 (main menu).
public static partial class Scenes
{
	// Character models with their skins; a character is one model with one skin, its id the model and skin names.
	static readonly string[][] Models = { new[] { "Soldier", "Green", "Desert" }, new[] { "Scout", "Black", "White" } };

	static void Boot()
	{
		GameObject m = Make.Object("Managers");
		m.AddComponent<GameManager>();
		AuthManager auth = m.AddComponent<AuthManager>();
		auth.TitleId = "ONESHOT";
		auth.GameVersion = "0.01";
		m.AddComponent<LevelManager>();
		m.AddComponent<UserManager>();
		WeaponManager w = m.AddComponent<WeaponManager>();
		// Gun takes cost, damage, fire rate, range, clip, reserve, kick, reload, accuracy and
		// pellets in that order; only the shotgun fires 8 pellets. Both primaries use
		// WeaponType.Rifle, so the shotgun is told apart by its id when its prefab is made.
		w.primaryWeapons = new List<WeaponInfo>
		{
			Weapon("rifle", "Assault Rifle", WeaponType.Rifle, Gun(2000, 10, 0.1f, 80f, 30, 120, 0.3f, 2.5f, 0.9f, 1)),
			Weapon("shotgun", "Shotgun", WeaponType.Rifle, Gun(3000, 10, 0.8f, 30f, 48, 192, 0.5f, 3f, 0.6f, 8))
		};
		w.secondaryWeapons = new List<WeaponInfo>
		{
			Weapon("pistol", "Pistol", WeaponType.Pistol, Gun(1000, 15, 0.25f, 50f, 12, 48, 0.2f, 1.5f, 0.8f, 1)),
			Weapon("revolver", "Revolver", WeaponType.Pistol, Gun(1500, 30, 0.6f, 60f, 6, 30, 0.4f, 2f, 0.9f, 1))
		};
		// Defaults name ids from the lists above; the selected weapons and index start as empty
		// objects.
		w.defaultWeapons = new WeaponSelection { primarySelection = "rifle", secondarySelection = "pistol" };
		w.selectedWeapons = new WeaponSelection();
		w.selectedIndex = new WeaponIndexSelection();
		CharacterManager c = m.AddComponent<CharacterManager>();
		c.allCharacters = new List<Character>();
		c.characterObject = new List<CharacterObject>();
		foreach (string[] model in Models)
		{
			// Skins become materials named model plus skin, e.g. "SoldierGreen", in skin order.
			c.characterObject.Add(new CharacterObject
			{
				playerGO = Prefabs.CharacterModel(model[0]),
				materials = model.Skip(1).Select(s => new CharacterObject.CharacterMat { bodyMat = new Material { name = model[0] + s } }).ToList()
			});
			// Index 0 is the model name, so i starts at 1 and matIndex is i - 1, while modelIndex
			// is the entry just added. Soldier gives SoldierGreen (model 0, material 0) and
			// SoldierDesert (model 0, material 1); Scout gives ScoutBlack and ScoutWhite (model
			// 1).
			for (int i = 1; i < model.Length; i++)
				c.allCharacters.Add(new Character { data = new CharacterData { characterID = model[0] + model[i] }, modelIndex = c.characterObject.Count - 1, matIndex = i - 1 });
		}
		m.AddComponent<SoundManager>();
		m.AddComponent<PhotonNetworkManager>();
		// The boot screen is its own object, apart from Managers, with its message text as a
		// child.
		BootScreen boot = Make.Add<BootScreen>("BootScreen");
		boot.messageText = Make.Text("BootMessage", boot.transform);
	}

	static WeaponInfo Weapon(string id, string name, WeaponType type, gunData gun)
	{
		// The behaviour prefab and model come from Prefabs, made once per id and reused after; the
		// image is an empty sprite.
		return new WeaponInfo
		{
			WeaponName = name, weaponType = type, wepData = new WeaponData { weaponID = id }, GunData = gun,
			weaponObject = Prefabs.WeaponObject(id, type), weaponGO = Prefabs.WeaponModel(id), WeaponImage = new Sprite()
		};
	}

	static gunData Gun(int cost, int damage, float fireRate, float range, int clip, int reserve, float kick, float reload, float accuracy, int pellets)
	{
		return new gunData
		{
			weaponCost = cost, weaponDamage = damage, fireRate = fireRate, range = range, roundsPerClip = clip,
			ammoReserve = reserve, kickAmount = kick, reloadTime = reload, accuracy = accuracy, pelletCount = pellets
		};
	}

	static void Loading()
	{
		Make.Add<LoadingScreen>("LoadingScreen");
	}

	static void MainMenu()
	{
		Menu menu = Make.Add<Menu>("MainMenu");
		Transform t = menu.transform;
		menu.fadeGroup = Make.Add<CanvasGroup>("Fade", t);
		menu.allPageMenu = new List<Menu.PageMenu>();

		HomePage home = Page<HomePage>(menu, Menu.Pages.HomePage);
		Transform h = home.transform;
		home.userNameField = Field("UserName", h, "User name");
		home.passwordField = Field("Password", h, "Password");
		home.emailField = Field("Email", h, "Email");
		Make.Button("LoginButton", h, home.Login);
		Make.Button("RegisterButton", h, home.Register);
		Make.Button("GuestButton", h, home.Guest);

		MainPage main = Page<MainPage>(menu, Menu.Pages.MainPage);
		Transform mp = main.transform;
		main.coinText = Make.Text("MainCoinText", mp);
		main.gemText = Make.Text("MainGemText", mp);
		main.userNameText = Make.Text("UserNameText", mp);
		main.userLevel = Make.Text("UserLevelText", mp);
		// Button names come from the page names, e.g. StorePage gives StoreButton; the foreach
		// variable is fresh on each pass, so each lambda opens its own page.
		foreach (Menu.Pages p in new[] { Menu.Pages.StorePage, Menu.Pages.LoadoutPage, Menu.Pages.SettingPage, Menu.Pages.MultiplayerPage })
			Make.Button(p.ToString().Replace("Page", "Button"), mp, () => main.OpenPanel((int)p));
		// One shared back action returns to the main page; the store, loadout and setting pages
		// all use it.
		UnityAction back = () => main.OpenPanel((int)Menu.Pages.MainPage);

		StorePage store = Page<StorePage>(menu, Menu.Pages.StorePage);
		Transform s = store.transform;
		store.coinText = Make.Text("StoreCoinText", s);
		store.gemText = Make.Text("StoreGemText", s);
		// Six coin packs, 0 to 5; pack copies i because the for variable is shared by every lambda
		// and would read 6 by click time.
		for (int i = 0; i < 6; i++)
		{
			int pack = i;
			Make.Button("BuyCoinButton" + i, s, () => store.BuyCoin(pack));
		}
		Make.Button("BuyGemButton", s, () => store.BuyGem(0));
		Make.Button("StoreBackButton", s, back);

		LoadoutPage lo = Page<LoadoutPage>(menu, Menu.Pages.LoadoutPage);
		Transform l = lo.transform;
		lo.weaponPanel = Make.Object("WeaponPanel", l);
		Transform wp = lo.weaponPanel.transform;
		lo.weaponName = Make.Text("WeaponNameText", wp);
		lo.holder = Make.Object("WeaponHolder", wp).transform;
		// Damage and range sliders span 0 to 100, fire rate and accuracy 0 to 1; the Boot guns
		// fall inside (damage 10 to 30, range 30 to 80, fire rate 0.1 to 0.8, accuracy 0.6 to
		// 0.9).
		lo.damageSlider = NewSlider("DamageSlider", wp, 0f, 100f);
		lo.rangeSlider = NewSlider("RangeSlider", wp, 0f, 100f);
		lo.fireRateSlider = NewSlider("FireRateSlider", wp, 0f, 1f);
		lo.accuracySlider = NewSlider("AccuracySlider", wp, 0f, 1f);
		lo.characterPanel = Make.Object("CharacterPanel", l);
		// One CharacterInfo per model, not per skin, named e.g. SoldierModel, each with its own
		// SkinnedMeshRenderer.
		lo.allCharacters = Models.Select(md =>
		{
			CharacterInfo info = Make.Add<CharacterInfo>(md[0] + "Model", lo.characterPanel.transform);
			info.bodyRenderer = info.gameObject.AddComponent<SkinnedMeshRenderer>();
			return info;
		}).ToArray();
		// The page keeps only the GameObjects of the buy and select buttons, not their Text
		// labels.
		lo.buyBtn = Labeled("BuyButton", l, lo.BuyCurrent, "Buy").gameObject;
		lo.selectBtn = Labeled("SelectButton", l, lo.SelectCurrent, "Select").gameObject;
		lo.selectedGO = Make.Text("SelectedText", l, "Selected").gameObject;
		lo.coinText = Make.Text("LoadoutCoinText", l);
		lo.gemText = Make.Text("LoadoutGemText", l);
		// The tab index follows this array: 0 primary, 1 secondary, 2 character.
		string[] tabs = { "PrimaryTabButton", "SecondaryTabButton", "CharacterTabButton" };
		for (int i = 0; i < tabs.Length; i++)
		{
			int tab = i;
			Make.Button(tabs[i], l, () => lo.OpenTab(tab));
		}
		// Next steps by +1 or -1.
		Make.Button("NextButton", l, () => lo.Next(1));
		Make.Button("PrevButton", l, () => lo.Next(-1));
		Make.Button("LoadoutBackButton", l, back);

		SettingPage set = Page<SettingPage>(menu, Menu.Pages.SettingPage);
		Transform st = set.transform;
		// Labeled returns the button's Text, so the page can rewrite the sound and music labels,
		// which start empty.
		set.soundText = Labeled("SoundButton", st, set.ToggleSound);
		set.musicText = Labeled("MusicButton", st, set.ToogleMusic);
		set.sensitivityText = Make.Text("SensitivityText", st);
		set.sensitivitySlider = NewSlider("SensitivitySlider", st, 0.1f, 2f);
		// These listeners ignore the new value; the page's methods get nothing from the event.
		set.sensitivitySlider.onValueChanged.AddListener(v => set.SetSensitivity());
		set.camEffect = NewDropdown("CameraEffectDropdown", st, "Off", "Low", "High");
		set.camEffect.onValueChanged.AddListener(v => set.SetCameraEffect());
		Make.Button("LogOutButton", st, set.LogOut);
		Make.Button("SettingBackButton", st, back);

		MultiplayerPage mul = Page<MultiplayerPage>(menu, Menu.Pages.MultiplayerPage);
		Transform mt = mul.transform;
		// Sub pages are title Texts made inactive, stored in region, lobby, create, list order.
		Transform region = SubPage("RegionPage", mt, "Choose a region");
		Transform lobby = SubPage("LobbyPage", mt, "Lobby");
		Transform create = SubPage("CreateMatchPage", mt, "Create a match");
		Transform list = SubPage("MatchListPage", mt, "Matches");
		mul.allSubPages = new[] { region.gameObject, lobby.gameObject, create.gameObject, list.gameObject };
		// eu, us, asia, jp, none
		for (int i = 0; i < 5; i++)
		{
			// code copies i, so the five region buttons pass 0 through 4.
			int code = i;
			Make.Button("RegionButton" + i, region, () => mul.SelectRegion(code));
		}
		Make.Button("RegionBackButton", region, mul.ClosePage);
		Make.Button("OpenCreateMatchButton", lobby, () => mul.OpenSubpage((int)MultiplayerPage.subPages.CreateMatch));
		Make.Button("OpenMatchListButton", lobby, () => mul.OpenSubpage((int)MultiplayerPage.subPages.MatchList));
		Make.Button("LobbyBackButton", lobby, mul.ClosePage);

		string[] modes = { "Free for all", "TeamDeathmatch" };
		// The create and list sub pages carry their controllers on the title object itself.
		mul.matchSubpage = create.gameObject.AddComponent<CreateMatchSubPage>();
		mul.matchSubpage.roomName = Field("RoomName", create, "Room name");
		mul.matchSubpage.Mode = NewDropdown("ModeDropdown", create, modes);
		// Options are strings, so the dropdown's value is an index: picking "8" gives 2.
		mul.matchSubpage.MaxPlayer = NewDropdown("MaxPlayerDropdown", create, "4", "6", "8", "10");
		Make.Button("CreateButton", create, mul.matchSubpage.CreateMatch);
		// One join-random button per mode, passing its index: 0 for free for all, 1 for team
		// deathmatch.
		for (int i = 0; i < modes.Length; i++)
		{
			int mode = i;
			Make.Button("JoinRandomButton" + i, create, () => mul.JoinRandomMatch(mode));
		}
		Make.Button("CreateBackButton", create, () => mul.OpenSubpage((int)MultiplayerPage.subPages.Menu));

		mul.matchRoomInfo = list.gameObject.AddComponent<MatchRoomInfo>();
		Transform rooms = mul.matchRoomInfo.roomHolder = Make.Object("RoomList", list).transform;
		// Three room rows start inactive; their parts are named after the row, e.g. Room0Name and
		// Room0JoinButton.
		for (int i = 0; i < 3; i++)
		{
			RoomInfoEntity room = Make.Add<RoomInfoEntity>("Room" + i, rooms, false);
			Transform r = room.transform;
			room.roomNameText = Make.Text(r.name + "Name", r);
			room.mapModeText = Make.Text(r.name + "Mode", r);
			room.playerCountText = Make.Text(r.name + "Players", r);
			room.mapNameText = Make.Text(r.name + "Map", r);
			room.joinGO = Labeled(r.name + "JoinButton", r, room.Join, "Join").gameObject;
			room.fullGO = Make.Text(r.name + "Full", r, "Full").gameObject;
		}
		Make.Button("RefreshButton", list, mul.Refresh);
		Make.Button("ListBackButton", list, () => mul.OpenSubpage((int)MultiplayerPage.subPages.Menu));

		// The popups start inactive, and each name contains "popup" in lower case, which is how
		// Commands.Screen lists them once they are shown.
		menu.loadingPopUp = Make.Object("LoadingPopUp", t, false);
		menu.loadingText = Make.Text("LoadingText", menu.loadingPopUp.transform);
		menu.messagePopUp = Make.Object("MessagePopUp", t, false);
		menu.messageText = Make.Text("MessageText", menu.messagePopUp.transform);
		menu.okButton = Make.Add<Button>("OkButton", menu.messagePopUp.transform);
		menu.confirmPopUp = Make.Object("ConfirmPopUp", t, false);
		menu.confirmText = Make.Text("ConfirmText", menu.confirmPopUp.transform);
		menu.yesButton = Make.Add<Button>("YesButton", menu.confirmPopUp.transform);
		menu.noButton = Make.Add<Button>("NoButton", menu.confirmPopUp.transform);
	}

	static T Page<T>(Menu menu, Menu.Pages type) where T : Page
	{
		// The page object is named after its Pages value, e.g. StorePage.
		T page = Make.Add<T>(type.ToString(), menu.transform);
		menu.allPageMenu.Add(new Menu.PageMenu { page = page, pageType = type });
		return page;
	}

	// A sub page shows its title as a Text on its own object.
	static Transform SubPage(string name, Transform parent, string title)
	{
		// The Text is the sub page itself: hiding its object hides the page.
		Text text = Make.Text(name, parent, title);
		text.gameObject.SetActive(false);
		return text.transform;
	}

	static InputField Field(string name, Transform parent, string label)
	{
		// The label is a sibling named name plus "Label" and the field name plus "Field", so the
		// type command targets e.g. UserNameField.
		Make.Text(name + "Label", parent, label);
		return Make.Add<InputField>(name + "Field", parent);
	}

	// A button whose label (a Text on the button) shows its state.
	static Text Labeled(string name, Transform parent, UnityAction onClick, string label = "")
	{
		Text text = Make.Button(name, parent, onClick).gameObject.AddComponent<Text>();
		text.text = label;
		return text;
	}

	static Slider NewSlider(string name, Transform parent, float min, float max)
	{
		Slider slider = Make.Add<Slider>(name, parent);
		slider.minValue = min;
		slider.maxValue = max;
		return slider;
	}

	static Dropdown NewDropdown(string name, Transform parent, params string[] options)
	{
		Dropdown dropdown = Make.Add<Dropdown>(name, parent);
		// Options keep argument order, so an option's index equals its argument position.
		dropdown.options = options.Select(o => new Dropdown.OptionData(o)).ToList();
		return dropdown;
	}
}
