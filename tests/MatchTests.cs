/*
 * Checks damage and death, the proxies that stand for remote players, and the game menu's pages in
 * a started match. Proxy plays the owning client's part: it sets that player's PlayerHP,
 * instantiates the Player prefab for that owner, then applies InitializeState between two frame
 * steps. Aim and Fire drive the local player's rifle into a proxy placed at HeadInSight or
 * BodyInSight; results are read from Photon custom properties (PlayerHP, Deaths, Kills). The J18
 * tests play owner messages by calling the OnEvent RPC and OnPhotonSerializeView directly.
 */
using System;
using System.Linq;
using GameMenuSpace;
using OneShotMP;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

// Issue 7: damage and death (J17), remote players (J18), the game menu (J20).
public class MatchTests
{
	// A remote player's proxy on this client, built from the state its owner's client sends (InitializeState), after that client set its full health.
	static NetworkPlayer Proxy(PhotonPlayer owner, Vector3 at, byte charIndex = 0, byte skin = 0, byte primary = 0, byte secondary = 0,
		byte current = 1, byte standCrouch = 1, bool aim = false, bool dead = false)
	{
		// PlayerHP is set before the proxy exists, so the proxy starts at full health.
		owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "PlayerHP", (byte)100 } });
		NetworkPlayer proxy = PhotonNetwork.InstantiateFor(owner, "Player", at, Quaternion.identity).GetComponent<NetworkPlayer>();
		// The frame step runs the new proxy once before InitializeState, and the step after lets
		// the state take effect before the proxy is returned.
		Engine.Step();
		proxy.InitializeState(primary, secondary, current, charIndex, skin, standCrouch, aim, dead);
		Engine.Step();
		return proxy;
	}

	// The aimed line of fire runs 0.6 right of the spawn at a height of 1.7: a proxy standing there is hit in the head, one raised 0.5 in the body.
	static readonly Vector3 HeadInSight = new Vector3(0.6f, 0f, 10f), BodyInSight = new Vector3(0.6f, 0.5f, 10f);

	// Takes the rifle (the slide selector's next item) and aims.
	static void Aim(World w)
	{
		// Selects the rifle, waits 0.6 s, then holds Mouse1 for 0.1 s to aim.
		w.Do("drag SlideSelector 100", "wait 0.6", "key Mouse1 down", "wait 0.1", "key Mouse1 up", "wait 0.3");
	}

	static string Fire(World w, float seconds)
	{
		// Returns what w.Do produces, which a test can search for HUD text such as "CurrAmmo: 29".
		// The 0.3 s after release lets the hit register.
		return w.Do("key Fire1 down", "wait " + seconds, "key Fire1 up", "wait 0.3");
	}

	static object Prop(PhotonPlayer p, string key) { return p.CustomProperties[key]; }

	static Animator AnimatorOf(NetworkPlayer p) { return p.GetComponent<PlayerController>().myTransform.GetComponent<Animator>(); }

	/// <summary>
	/// Any over IsName passes if the layer's current state matches any one of the given names.
	/// </summary>
	static bool InState(Animator a, int layer, params string[] states) { return states.Any(a.GetCurrentAnimatorStateInfo(layer).IsName); }

	[Fact]
	public void J17_BulletsIntoEnemyHitbox_LowerHpShowHitmarker_KillIsRegisteredAndSaved()
	{
		World w = Match.Start(1);
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer();
		Proxy(bob, BodyInSight);
		int scores = 0;
		MatchNetworkManager.Instance.UpdateRoomScore += () => scores++;

		Aim(w);
		// A 0.05 s burst lands one body shot, taking HP from 100 to 90, and shows the hitmarker.
		Fire(w, 0.05f);
		Assert.Equal((byte)90, Prop(bob, "PlayerHP"));
		Assert.True(World.Shown("Hitmarker"));

		// Holding fire for 1.5 s kills the target. That counts one death and one kill, raises
		// UpdateRoomScore once, resets the dead player's HP to 100, and saves KillCount.
		Fire(w, 1.5f);
		Assert.Equal(1, Prop(bob, "Deaths"));
		Assert.Equal(1, Prop(PhotonNetwork.player, "Kills"));
		Assert.Equal((byte)100, Prop(bob, "PlayerHP"));
		Assert.Equal(1, scores);
		Assert.Equal(1, UserManager.GetInstance().KillCount);
		string saved = null;
		// Reads UserStatData back from PlayFab; the callback fills in saved during the 0.1 s wait,
		// and the data is JSON containing "KillCount":1.
		PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new() { "UserStatData" } }, r => saved = r.Data["UserStatData"].Value, e => { });
		w.Wait(0.1f);
		Assert.Contains("\"KillCount\":1", saved);
	}

	[Fact]
	public void J17_TeamRule_NoDamageInOwnTeam_FreeForAllPutsEveryoneInFree()
	{
		World w = Match.Start(1);
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer(), carol = PhotonNetwork.AddRemotePlayer();
		// Teams alternate in join order: this client Red, the next Blue, the third Red.
		Assert.Equal(new[] { Team.Red, Team.Blue, Team.Red }, new[] { PhotonNetwork.player, bob, carol }.Select(p => MatchNetworkManager.Instance.getPlayerTeam(p.ID)));
		// The third player shares Red with the local player, so a body hit changes nothing: HP
		// stays 100 and no hitmarker shows.
		NetworkPlayer mate = Proxy(carol, BodyInSight);
		Assert.All(mate.GetComponentsInChildren<Hitbox>(), h => Assert.Equal(Team.Red, h.pTeam));
		Aim(w);
		Fire(w, 0.05f);
		Assert.Equal((byte)100, Prop(carol, "PlayerHP"));
		Assert.False(World.Shown("Hitmarker"));

		// Mode 0 is free for all: everyone, this client included, is Free, and the same shot takes
		// 10 HP.
		w = Match.Start(0);
		// This first added player is not used; it makes the target the third player again, as in
		// the team case.
		PhotonNetwork.AddRemotePlayer();
		carol = PhotonNetwork.AddRemotePlayer();
		Assert.All(Proxy(carol, BodyInSight).GetComponentsInChildren<Hitbox>(), h => Assert.Equal(Team.Free, h.pTeam));
		Assert.Equal(Team.Free, MatchNetworkManager.Instance.OwnerPlayersTeam);
		Aim(w);
		Fire(w, 0.05f);
		Assert.Equal((byte)90, Prop(carol, "PlayerHP"));
	}

	[Fact]
	public void J17_HeadShot_TakesAllHealth()
	{
		World w = Match.Start(1);
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer();
		Proxy(bob, HeadInSight);
		Aim(w);
		// A single head shot (clip 30 → 29) is enough for a death.
		Assert.Contains("CurrAmmo: 29", Fire(w, 0.05f));
		Assert.Equal(1, Prop(bob, "Deaths"));
	}

	[Fact]
	public void J17_LocalDeath_SpawnMenuAfter5s_SpawnRevivesWithFullHealthAndResetWeapons()
	{
		World w = Match.Start(1);
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer();
		PlayerController pc = World.Get<PlayerController>();
		PhotonView view = pc.GetComponent<PhotonView>();
		Aim(w);
		Fire(w, 0.5f);
		// Unaims and walks, so the revive below has to reset both the position and the partly
		// spent rifle clip.
		w.Do("key Mouse1 down", "wait 0.1", "key Mouse1 up", "axis Vertical 1", "wait 0.5", "axis Vertical 0");
		Gun rifle = Commands.Find("Weapon_rifle(Clone)").GetComponent<Gun>();
		Assert.True(rifle.roundsLeft < 30);

		// Bob's client judged two hits on this player; as master client this one counts them.
		view.RPC("playerHit_Master", PhotonTargets.MasterClient, bob.ID, (byte)30);
		float damaged = 0f;
		pc.GetComponent<DamageReceiver>().OnDamaged += amount => damaged = amount;
		// The owner receives the hit direction; both the HUD and OnDamaged read 70 after the 30
		// counted.
		view.RPC("playerHit_Onwer", view.owner, Vector3.forward);
		Assert.Equal((70f, 70f), (World.Get<bl_HudDamageManager>().Health, damaged));
		// Another 70 brings HP to 0: the player dies, plays a death state on layer 1, DeathCount
		// goes up, and the shooter gets the kill.
		view.RPC("playerHit_Master", PhotonTargets.MasterClient, bob.ID, (byte)70);
		Assert.Equal(PlayerController.AbilityType.Dead, pc.currentAbilityType);
		Assert.True(InState(pc.myTransform.GetComponent<Animator>(), 1, "DeathForward", "DeathBackward"));
		Assert.Equal(1, UserManager.GetInstance().DeathCount);
		Assert.Equal(1, Prop(bob, "Kills"));

		// The spawn menu appears 5 s after death: hidden at 4.9 s, shown at 5.1 s.
		w.Wait(4.9f);
		Assert.False(World.Shown("SpawnMenu"));
		w.Wait(0.2f);
		Assert.True(World.Shown("SpawnMenu"));
		// Spawning revives at the origin with full HP, inventory index 0, and a refilled rifle
		// clip of 30.
		w.Do("click SpawnButton", "wait 0.1");
		Assert.True(World.Shown("GamePlayMenu"));
		Assert.Equal(PlayerController.AbilityType.Locomotive, pc.currentAbilityType);
		Assert.True(pc.myTransform.position.magnitude < 0.05f);
		Assert.Equal(100f, World.Get<bl_HudDamageManager>().Health);
		Assert.Equal((byte)100, Prop(PhotonNetwork.player, "PlayerHP"));
		Assert.Equal(0, pc.GetComponent<PlayerInventory>().currIndex);
		Assert.Equal(30, rifle.roundsLeft);
	}

	[Fact]
	public void J18_ProxyBuiltFromOwnersState_ModelSkinWeaponsStanceAim()
	{
		Match.Start(1);
		PhotonPlayer bob = PhotonNetwork.AddRemotePlayer();
		// charIndex 1 with skin 1 gives the Scout in white; primary 1 and secondary 1 give shotgun
		// and revolver; current 2 is the revolver; standCrouch 0 means crouched.
		NetworkPlayer proxy = Proxy(bob, new Vector3(3f, 0f, 5f), charIndex: 1, skin: 1, primary: 1, secondary: 1, current: 2, standCrouch: 0, aim: true);
		PlayerController pc = proxy.GetComponent<PlayerController>();
		Assert.Equal("Character_Scout(Clone)", pc.myTransform.name);
		Assert.Equal("ScoutWhite", pc.myTransform.GetComponent<CharacterInfo>().bodyRenderer.sharedMaterial.name);
		PlayerInventory inv = proxy.GetComponent<PlayerInventory>();
		Assert.Equal(new[] { "shotgun", "revolver" }, inv.pInventory.Skip(1).Select(i => i.ID));
		Assert.Equal(2, inv.currIndex);
		// Ordering by name length puts the 21-character shotgun name before the 22-character
		// revolver name.
		Assert.Equal(new[] { "Weapon_shotgun(Clone)", "Weapon_revolver(Clone)" }, pc.myTransform.GetComponentsInChildren<WeaponObject>(true).Select(o => o.name).OrderBy(n => n.Length));
		Assert.Equal(("Weapon_revolver(Clone)", 30), (inv.currentProxy.name, inv.currentProxy.GetComponent<Gun>().gunData.weaponDamage));
		// SetWeapon builds the weapons it is given by id as well.
		inv.SetWeapon("shotgun", "pistol");
		Engine.Step();
		// After SetWeapon only the two given weapons remain under the model, ordered
		// alphabetically.
		Assert.Equal(new[] { "Weapon_pistol(Clone)", "Weapon_shotgun(Clone)" }, pc.myTransform.GetComponentsInChildren<WeaponObject>(true).Select(o => o.name).OrderBy(n => n));
		Animator a = AnimatorOf(proxy);
		// Crouched and aiming together put layer 0 in CrouchAim.
		Assert.True(a.GetBool("Crouch") && a.GetBool("Aiming"));
		Assert.True(InState(a, 0, "CrouchAim"));

		NetworkPlayer dead = Proxy(PhotonNetwork.AddRemotePlayer(), new Vector3(-3f, 0f, 5f), dead: true);
		// dead: true in the initial state is enough for the proxy to start as dead.
		Assert.True(dead.isDead);
	}

	[Fact]
	public void J18_EachEventCodeTheOwnerSends_LandsOnItsCase()
	{
		Match.Start(1);
		NetworkPlayer proxy = Proxy(PhotonNetwork.AddRemotePlayer(), new Vector3(3f, 0f, 5f));
		PhotonView view = proxy.GetComponent<PhotonView>();
		Animator a = AnimatorOf(proxy);
		// Sends each event code and content through the proxy's OnEvent RPC to all, as the owner's
		// client would.
		Action<byte, object> send = (code, content) => view.RPC("OnEvent", PhotonTargets.All, code, content);

		send(10, new byte[] { 0 });                 // StateEvent: crouch
		Assert.True(a.GetBool("Crouch") && InState(a, 0, "CrouchMove"));
		send(10, new byte[] { 1 });
		Assert.False(a.GetBool("Crouch"));
		send(13, true);                             // AimEvent (and FireAimEvent)
		Assert.True(proxy.isAiming && a.GetBool("Aiming") && InState(a, 0, "Aim"));
		send(16, null);                             // FireEvent
		Assert.True(InState(a, 6, "RifleFire"));
		send(18, null);                             // ReloadEvent
		Assert.True(InState(a, 4, "RifleReload"));
		send(19, new byte[] { 2 });                 // SwitchEvent
		Assert.Equal(2, proxy.GetComponent<PlayerInventory>().currIndex);
		// StopEvent's byte 3 is written into fwdAmount as 3, and Stop is set.
		send(17, new byte[] { 3 });                 // StopEvent
		Assert.Equal(3f, a.GetFloat("fwdAmount"));
		Assert.True(a.GetBool("Stop"));
		send(12, new byte[] { 0 });                 // DodgeEvent
		Assert.True(InState(a, 0, "Dodge"));
		// Printed captures the output written while OnDamage runs; the damage byte 12 appears in
		// it.
		Assert.Contains("Damage: 12", World.Printed(() => send(20, new byte[] { 12 })));   // OnDamage
		send(21, null);                             // OnDeath
		Assert.True(proxy.isDead);
		// Revive clears both dead and aiming, and moves the body to the position sent.
		send(22, new Vector3(1f, 0f, 2f));          // Revive
		Assert.False(proxy.isDead || proxy.isAiming);
		Assert.Equal(new Vector3(1f, 0f, 2f), proxy.GetComponent<PlayerController>().myTransform.position);
	}

	[Fact]
	public void J18_SerializeView_WrittenByOwnerReadByProxy_MovesTowardsPositionYawAndSetsSpeedAndSpine()
	{
		World w = Match.Start(1);
		NetworkPlayer proxy = Proxy(PhotonNetwork.AddRemotePlayer(), new Vector3(3f, 0f, 5f));
		PlayerController pc = World.Get<PlayerController>();
		LocomotiveAbility loco = (LocomotiveAbility)pc.GetAbility(), proxyLoco = (LocomotiveAbility)proxy.GetComponent<PlayerController>().GetAbility();
		Transform me = pc.myTransform, body = proxy.GetComponent<PlayerController>().myTransform;
		// Writes the local player's state into a stream and has the proxy read it back, standing
		// in for a network send.
		Action sync = () =>
		{
			PhotonStream written = new PhotonStream(true);
			pc.GetComponent<NetworkPlayer>().OnPhotonSerializeView(written, new PhotonMessageInfo());
			proxy.OnPhotonSerializeView(new PhotonStream(written), new PhotonMessageInfo());
		};

		// Mouse X turns the owner while walking, so the yaw sent is over 10 degrees.
		w.Do("axis Mouse X 1", "axis Vertical 1", "wait 0.5");
		sync();
		Assert.NotEqual(0, loco.moveSpeed);
		Assert.Equal(loco.moveSpeed, proxy.movementSpeed);
		Vector3 sent = me.localPosition;
		Quaternion sentYaw = me.localRotation;
		// The proxy has not jumped to the sent position when it reads it; over the next 1 s it
		// closes more than 90% of the gap and matches the yaw within 2 degrees.
		float before = Vector3.Distance(body.localPosition, sent);
		w.Do("axis Mouse X 0", "axis Vertical 0", "wait 1");
		Assert.True(Vector3.Distance(body.localPosition, sent) < before / 10f);
		Assert.True(Quaternion.Angle(body.localRotation, sentYaw) < 2f && sentYaw.eulerAngles.y > 10f);
		Assert.True(AnimatorOf(proxy).GetFloat("forwardAmount") > 0.5f);

		// Takes the rifle, aims, and pitches with Mouse Y, so the spine angle sent is not zero.
		w.Do("drag SlideSelector 100", "wait 0.6", "key Mouse1 down", "wait 0.1", "key Mouse1 up", "axis Mouse Y 1", "wait 0.3", "axis Mouse Y 0");
		sync();
		Assert.NotEqual(0f, loco.vSpineAngle);
		Assert.Equal(loco.vSpineAngle, proxy.vSpineAngle);
		w.Wait(1.5f);
		// Within 1.5 s, the proxy's locomotive spine angle comes within 2 degrees of the angle
		// received.
		Assert.True(Quaternion.Angle(Quaternion.Euler(proxyLoco.vSpineAngle, 0f, 0f), Quaternion.Euler(proxy.vSpineAngle, 0f, 0f)) < 2f);

		// A proxy that aims while its owner walks forward gets a forward strafe blend, as the owner does.
		proxy.GetComponent<PhotonView>().RPC("OnEvent", PhotonTargets.All, (byte)13, true);
		// Two syncs 0.3 s apart give the proxy movement while it aims.
		w.Do("axis Vertical 1", "wait 0.3");
		sync();
		w.Wait(0.3f);
		sync();
		w.Do("axis Vertical 0", "wait 0.5");
		// The strafe blend ends up almost fully forward (Vertical above 0.9) with almost no
		// sideways part (Horizontal within 0.1).
		Assert.True(AnimatorOf(proxy).GetFloat("Vertical") > 0.9f && Math.Abs(AnimatorOf(proxy).GetFloat("Horizontal")) < 0.1f);
	}

	[Fact]
	public void J18_ProxyTurnedBeforeAnyRotationArrives_KeepsItsYaw()
	{
		World w = Match.Start(1);
		Transform body = Proxy(PhotonNetwork.AddRemotePlayer(), new Vector3(3f, 0f, 5f)).GetComponent<PlayerController>().myTransform;
		// The body is turned before any rotation has been received; 0.5 s later it is still within
		// 1 degree of 90.
		body.localRotation = Quaternion.Euler(0f, 90f, 0f);
		w.Wait(0.5f);
		Assert.True(Quaternion.Angle(body.localRotation, Quaternion.Euler(0f, 90f, 0f)) < 1f);
	}

	[Fact]
	public void J18_DisablePlayerThenRevive_RestoresTeamIndicatorAndHitboxes()
	{
		Match.Start(1);
		// The first added player is Blue, so the second one, used here, is a Red team mate with a
		// visible team indicator.
		PhotonNetwork.AddRemotePlayer();
		NetworkPlayer mate = Proxy(PhotonNetwork.AddRemotePlayer(), new Vector3(3f, 0f, 5f));
		PlayerController pc = mate.GetComponent<PlayerController>();
		Assert.True(pc._teamIndicator.gameObject.activeInHierarchy);

		// DisablePlayer hides the team indicator and turns the hitboxes off.
		mate.DisablePlayer();
		Assert.True(pc.hitboxController.isDisabled);
		Assert.False(pc._teamIndicator.gameObject.activeInHierarchy || pc.hitboxController.allHitBox[0].gameObject.activeInHierarchy);

		// The Revive event (code 22) brings back the indicator and every hitbox, and the hitboxes
		// keep team Red.
		mate.GetComponent<PhotonView>().RPC("OnEvent", PhotonTargets.All, (byte)22, new Vector3(1f, 0f, 2f));
		Assert.False(pc.hitboxController.isDisabled || mate.isDisabled);
		Assert.True(pc._teamIndicator.gameObject.activeInHierarchy);
		Assert.All(pc.hitboxController.allHitBox, h => Assert.True(h.gameObject.activeInHierarchy && h.pTeam == Team.Red));
	}

	[Fact]
	public void J20_GameMenu_PagesByType_CrosshairOnAimAndHipFire()
	{
		World w = Match.Start(1);
		// Without aiming, the play page shows no crosshair.
		Assert.True(World.Shown("GamePlayMenu") && !World.Shown("Crosshair"));
		w.Do("drag SlideSelector 100", "wait 0.6", "key Mouse1 down", "wait 0.1", "key Mouse1 up", "wait 0.2");
		Assert.True(World.Shown("Crosshair"));
		w.Do("key Mouse1 down", "wait 0.1", "key Mouse1 up", "wait 0.2");
		Assert.False(World.Shown("Crosshair"));
		// Hip fire shows the crosshair while Fire1 is held and hides it again 0.2 s after release.
		w.Do("key Fire1 down", "wait 0.1");
		Assert.True(World.Shown("Crosshair"));
		w.Do("key Fire1 up", "wait 0.2");
		Assert.False(World.Shown("Crosshair"));

		// Opening the spawn page hides the play page.
		GameMenu.Instance.OpenPage(Pages.SpawnMenu);
		Assert.True(World.Shown("SpawnMenu") && !World.Shown("GamePlayMenu"));
	}

	[Fact]
	public void J20_GameOverPage_WinForOne_DrawForZero_LossOtherwise()
	{
		Match.Start(1);
		// Index 1 shows the win text and 0 the draw text; any other index, 2 here, shows the loss
		// text.
		foreach ((int index, string shown) in new[] { (1, "WinText"), (0, "DrawText"), (2, "LossText") })
		{
			GameMenu.Instance.OpenPage(Pages.GameOver, index);
			// Filtering all three texts by World.Shown must leave exactly the expected one.
			Assert.Equal(new[] { shown }, new[] { "WinText", "DrawText", "LossText" }.Where(World.Shown));
			Assert.False(World.Shown("GamePlayMenu"));
		}
	}
}
