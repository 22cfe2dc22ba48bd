/*
 * Takes the guest account into the multiplayer lobby and checks region connect and disconnect,
 * room creation by mode and size, joining at random or from the match list, and what creating a
 * match sets up in the game scene. Lobby goes through region 1 to the lobby page. Host creates a
 * room, then disconnects and reloads the main menu, which leaves that room listed for the test's
 * later steps; a test can call Host more than once to build up the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 5: the multiplayer lobby (J11) and the match start (J12).
public class LobbyTests
{
	// Guest, the multiplayer page and a region: the lobby's menu sub page.
	static World Lobby()
	{
		World w = AccountTests.Guest();
		w.Do("click MultiplayerButton", "click RegionButton1", "wait 0.2");
		return w;
	}

	// Hosts a match from the lobby, leaves another player in it and comes back to the lobby through the main menu.
	static void Host(World w, string room, int mode, int maxIndex, bool open)
	{
		// maxIndex is a dropdown index, not a count: index 0 gives 4 players, 1 gives 6 and 2
		// gives 8, as the tests below read back.
		w.Do("click OpenCreateMatchButton", "type RoomNameField " + room, "choose ModeDropdown " + mode,
			"choose MaxPlayerDropdown " + maxIndex, "click CreateButton", "wait 0.5");
		// The added remote player keeps the room occupied after this client disconnects, which is
		// why it shows 1 player in the list.
		PhotonNetwork.AddRemotePlayer();
		// A closed room is listed with its Full marker instead of a join button.
		PhotonNetwork.room.IsOpen = open;
		PhotonNetwork.Disconnect();
		LevelManager.GetInstance().LoadLevel(LevelManager.Levels.MainMenu);
		w.Do("wait 0.5", "click MultiplayerButton", "click RegionButton1", "wait 0.2");
	}

	[Fact]
	public void J11_Lobby_RegionConnects_BackDisconnects_SameRegionAgain_CreateMakesRoomOfChosenModeAndSize()
	{
		World w = AccountTests.Guest();
		// Runs twice to show that, after Back disconnects, the same region connects again.
		for (int i = 0; i < 2; i++)
		{
			w.Do("click MultiplayerButton", "click RegionButton0", "wait 0.2");
			Assert.True(PhotonNetwork.connected);
			// RegionButton0 maps to eu, and RegionButton2 below maps to asia.
			Assert.Equal(CloudRegionCode.eu, PhotonNetwork.CloudRegion);
			Assert.True(World.Shown("LobbyPage"));
			w.Do("click LobbyBackButton", "wait 0.2");
			Assert.False(PhotonNetwork.connected);
			Assert.True(World.Shown("MainPage"));
		}

		w.Do("click MultiplayerButton", "click RegionButton2", "wait 0.2", "click OpenCreateMatchButton",
			"type RoomNameField Alpha", "choose ModeDropdown 0", "choose MaxPlayerDropdown 2", "click CreateButton", "wait 0.5");
		Room room = PhotonNetwork.room;
		Assert.Equal(CloudRegionCode.asia, PhotonNetwork.CloudRegion);
		Assert.Equal("Alpha", room.Name);
		// MaxPlayerDropdown index 2 gives 8.
		Assert.Equal(8, room.MaxPlayers);
		// The mode is stored as a byte under GameMode, next to the level name "m".
		Assert.Equal((byte)0, room.CustomProperties["GameMode"]);
		Assert.Equal("m", room.CustomProperties["LevelName"]);
	}

	[Fact]
	public void J11_FailedConnection_RegionNone_ReturnsToRegionPage()
	{
		World w = AccountTests.Guest();
		// RegionButton4 fails to connect, so the region page stays shown and the lobby page does
		// not open.
		w.Do("click MultiplayerButton", "click RegionButton4", "wait 0.2");
		Assert.False(PhotonNetwork.connected);
		Assert.True(World.Shown("RegionPage"));
		Assert.False(World.Shown("LobbyPage"));
	}

	[Fact]
	public void J11_JoinRandom_NoOpenRoomOfThatMode_TellsPlayerAndStays_ElseJoins()
	{
		World w = Lobby();
		// Alpha is open and in mode 1, so only a join at random for mode 1 can find it.
		Host(w, "Alpha", 1, 0, true);
		// JoinRandomButton0 asks for mode 0, and no room of that mode exists.
		w.Do("click OpenCreateMatchButton", "click JoinRandomButton0", "wait 0.2");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Contains("No open match", World.TextOf("MessageText"));
		Assert.True(World.Shown("CreateMatchPage"));

		// OK dismisses the message; JoinRandomButton1 asks for mode 1 and joins Alpha.
		w.Do("click OkButton", "click JoinRandomButton1", "wait 0.5");
		Assert.Equal("Alpha", PhotonNetwork.room.Name);
		Assert.NotNull(World.Get<MatchNetworkManager>());
	}

	[Fact]
	public void J11_MatchList_ShowsEachRoomHidesUnusedEntries_JoinEntersListedRoom()
	{
		World w = Lobby();
		// Alpha is open, mode 1, 6 players; Beta is closed, mode 0, 4 players.
		Host(w, "Alpha", 1, 1, true);
		Host(w, "Beta", 0, 0, false);
		w.Do("click OpenMatchListButton");

		// Each list row shows name, "count / max", mode name and map. Mode 1 reads TeamDeathmatch
		// and mode 0 reads Free for all.
		Assert.Equal(new[] { "Alpha", "1 / 6", "TeamDeathmatch", "m" },
			new[] { "Room0Name", "Room0Players", "Room0Mode", "Room0Map" }.Select(World.TextOf));
		Assert.Equal(new[] { "Beta", "1 / 4", "Free for all", "m" },
			new[] { "Room1Name", "Room1Players", "Room1Mode", "Room1Map" }.Select(World.TextOf));
		Assert.True(World.Shown("Room0JoinButton") && !World.Shown("Room0Full"));
		Assert.True(World.Shown("Room1Full") && !World.Shown("Room1JoinButton"));
		// Only two rooms exist, so the third list entry is hidden.
		Assert.False(World.Get<MatchRoomInfo>().allRoomList[2].gameObject.activeSelf);

		w.Do("click Room0JoinButton", "wait 0.5");
		Assert.Equal("Alpha", PhotonNetwork.room.Name);
		// Joining gives two players: the remote player left behind by Host and this client.
		Assert.Equal(2, PhotonNetwork.room.PlayerCount);
	}

	[Fact]
	public void J12_CreateMatch_LoadsGameThroughLoading_SpawnsEquippedPlayerAtFullHealth_SpawnRevives()
	{
		World w = Lobby();
		List<int> loaded = new List<int>();
		// Records each loaded scene's build index; creating a match loads scene 1 and then scene
		// 3.
		SceneManager.sceneLoaded += (s, m) => loaded.Add(s.buildIndex);
		w.Do("click OpenCreateMatchButton", "click CreateButton", "wait 0.5");
		Assert.Equal(new[] { 1, 3 }, loaded);

		PlayerController pc = World.Get<PlayerController>();
		CharacterManager cm = CharacterManager.GetInstance();
		Character chosen = cm.allCharacters[cm.selectedIndex];
		CharacterObject model = cm.characterObject[chosen.modelIndex];
		// The spawned model is a clone of the selected character's model, placed under
		// transformHolder.
		Assert.Equal(model.playerGO.name + "(Clone)", pc.myTransform.name);
		Assert.Equal(pc.transformHolder, pc.myTransform.parent);
		// The spawned model is on the player layer; the model asset is left as it was.
		Assert.Equal((10, 0), (pc.myTransform.gameObject.layer, model.playerGO.layer));
		Assert.Equal(model.materials[chosen.matIndex].bodyMat.name, pc.myTransform.GetComponent<CharacterInfo>().bodyRenderer.sharedMaterial.name);
		// A beard material asked for on a model without a beard renderer changes the body alone.
		pc.myTransform.GetComponent<CharacterInfo>().SetSkin(chosen.modelIndex, chosen.matIndex, 0);
		// Four abilities are built, and the player starts in Locomotive.
		Assert.Equal(4, pc.allAbilites.Count);
		Assert.Equal(PlayerController.AbilityType.Locomotive, pc.currentAbilityType);
		// The inventory slots after the first hold rifle and pistol, and both weapon objects exist
		// in the scene.
		Assert.Equal(new[] { "rifle", "pistol" }, pc.GetComponent<PlayerInventory>().pInventory.Skip(1).Select(i => i.ID));
		Assert.NotNull(Commands.Find("Weapon_rifle(Clone)"));
		Assert.NotNull(Commands.Find("Weapon_pistol(Clone)"));
		Assert.Equal(pc.myTransform, World.Get<bl_IndicatorManager>().LocalPlayer);
		Assert.Equal(100f, World.Get<bl_HudDamageManager>().Health);
		// Full health is kept as the byte 100 in the PlayerHP property, matching the HUD's 100.
		Assert.Equal((byte)100, PhotonNetwork.player.CustomProperties["PlayerHP"]);
		// The camera rig starts within 0.1 of its target.
		Assert.True(Vector3.Distance(Commands.Find("CameraRig").transform.position, Commands.Find("CameraTarget").transform.position) < 0.1f);
		Assert.True(World.Shown("SpawnMenu"));

		// Walking first moves the player off the spawn point, so the position check after
		// SpawnButton shows that spawning resets it.
		w.Do("axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.2");
		Assert.True(pc.myTransform.position.z > 0.5f);
		w.Do("click SpawnButton", "wait 0.2");
		Assert.True(World.Shown("GamePlayMenu") && !World.Shown("SpawnMenu"));
		Assert.True(Vector3.Distance(Vector3.zero, pc.myTransform.position) < 0.05f);
	}
}
