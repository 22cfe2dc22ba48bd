/*
 * Drives a started match through World command strings (keys, axes, slide drags, clicks and waits)
 * and checks what the local player does in response: movement and turning, crouch and aim camera
 * offsets, weapon switching and the ammo HUD, pooled bullets and impacts, the melee combo, and the
 * vault, driver, interact and cover abilities. Each test begins with Match.Start, and the static
 * helpers fetch the player through World.Get on every access, so they always read the player of
 * the match just started. Many assertions depend on the order of commands inside one w.Do call and
 * on waits that bracket a timing from both sides.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Type = PlayerController.AbilityType;

// J13-J16 in the match: the local player's keys, axes and slide selector, its abilities, weapons and the level of GameScene.cs.
public class GameplayTests
{
	/// <summary>
	/// World.Get is called on every access rather than cached, so after a new Match.Start the
	/// property returns the new match's player.
	/// </summary>
	static PlayerController Pc { get { return World.Get<PlayerController>(); } }
	/// <summary>
	/// myTransform is the spawned character model, not the PlayerController root, so body position
	/// and yaw come from the model.
	/// </summary>
	static Transform Body { get { return Pc.myTransform; } }
	/// <summary>
	/// localPosition is measured relative to the camera's parent, so it changes with crouch and aim
	/// offsets but not with the player's walking.
	/// </summary>
	static Vector3 CameraOffset { get { return Commands.Find("MainCamera").transform.localPosition; } }
	static int Hash(string state) { return Animator.StringToHash(state); }
	/// <summary>
	/// The default tolerance is 0.02 on either side: an expected 3 accepts anything from 2.98 to
	/// 3.02.
	/// </summary>
	static void Near(float expected, float actual, float within = 0.02f) { Assert.InRange(actual, expected - within, expected + within); }
	/// <summary>
	/// Passes when the difference vector is shorter than 0.02, and the failure message prints both
	/// vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.02f, expected + " != " + actual); }

	// Abilities PlayerController.AbilityType does not list are switched to as SetAbility switches to the listed ones.
	static void Enable(Ability a)
	{
		// Only these three fields change: the old ability is switched off before the new one is
		// switched on and stored as current.
		Pc.currentAbility.SetActive(false);
		a.SetActive(true);
		Pc.currentAbility = a;
	}

	// The primary weapon in hand and aimed, so Fire1 shoots from its second frame.
	static Gun Aimed(World w)
	{
		// A drag of 100 moves to the next item, the rifle, and 0.5 s covers its move from holster
		// to hand (0.4 s in the switch test). The Mouse1 press and release toggles aiming, and 0.3
		// s lets the aim settle.
		w.Do("drag SlideSelector 100", "wait 0.5", "key Mouse1 down", "key Mouse1 up", "wait 0.3");
		// The Gun sits on the inventory's current weapon proxy, which is the rifle after the drag.
		return World.Get<PlayerInventory>().currentProxy.GetComponent<Gun>();
	}

	[Fact]
	public void J13_VerticalAxis_WalksForwardAtSixTenthsDefaultSpeed_HorizontalTurns()
	{
		World w = Match.Start();
		LocomotiveAbility loco = World.Get<LocomotiveAbility>();
		// The 0.2 s wait lets the walk reach speed before the start point is taken, so the 1 s
		// sample measures steady walking.
		w.Do("axis Vertical 1", "wait 0.2");
		Vector3 from = Body.position;
		w.Wait(1);
		// Walking covers 0.6 × defaultSpeed per second along world z. For example, defaultSpeed 5
		// gives 3 units in the one second waited.
		Near(from + Vector3.forward * 0.6f * loco.defaultSpeed, Body.position);
		// Vertical is released before Horizontal is applied, so the turn is measured without
		// forward movement.
		w.Do("axis Vertical 0", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		// It turns towards the camera's right, where the stick points.
		Assert.InRange(Body.eulerAngles.y, 80f, 90.5f);
	}

	[Fact]
	public void J13_PlayerSpawnedTurned_TurnsTowardsTheStickAsAnyOther()
	{
		World w = Match.Start();
		// As if the spawn point faced the camera's right: the stick to the right asks for no turn.
		Pc.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		w.Do("axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		// Body is already at about 90 degrees and stays inside 85–95 rather than turning further.
		Assert.InRange(Body.eulerAngles.y, 85f, 95f);
	}

	[Fact]
	public void J13_LeftShiftReleasedWhileMoving_SprintsAtDefaultSpeed()
	{
		World w = Match.Start();
		LocomotiveAbility loco = World.Get<LocomotiveAbility>();
		// A press and release of LeftShift while moving switches sprint on; isSprint is checked
		// 0.1 s later.
		w.Do("axis Vertical 1", "wait 0.2", "key LeftShift down", "key LeftShift up", "wait 0.1");
		Assert.True(loco.isSprint);
		float from = Body.position.z;
		w.Wait(0.5f);
		// Sprint moves at the full defaultSpeed, against 0.6 of it for walking. With defaultSpeed
		// 5, the 0.5 s wait covers 2.5 units.
		Near(0.5f * loco.defaultSpeed, Body.position.z - from);
	}

	[Fact]
	public void J13_Crouch_TogglesCrouchStateAndCameraOffsets()
	{
		World w = Match.Start();
		LocomotiveAbility loco = World.Get<LocomotiveAbility>();
		// Both offsets are captured while standing, so the crouched values can be compared against
		// them.
		Vector3 stand = CameraOffset, aim = loco.aimCameraOffset;
		w.Do("key Crouch down", "key Crouch up", "wait 1");
		Assert.Equal(LocomotiveAbility.CharacterState.Crouch, loco.state);
		// Crouching adds crouchOffset to the live camera offset.
		Near(stand + loco.crouchOffset, CameraOffset);
		// It also adds crouchOffset to the stored aim offset, so aiming while crouched starts from
		// the lowered point.
		Near(aim + loco.crouchOffset, loco.aimCameraOffset);
		// A second press toggles back to Stand, and the camera returns to the standing offset.
		w.Do("key Crouch down", "key Crouch up", "wait 1");
		Assert.Equal(LocomotiveAbility.CharacterState.Stand, loco.state);
		Near(stand, CameraOffset);
	}

	[Fact]
	public void J13_Mouse1_WithFistsDoesNotAim_WithAGunTogglesAimCrosshairAndCameraOffset()
	{
		World w = Match.Start();
		LocomotiveAbility loco = World.Get<LocomotiveAbility>();
		// With fists (inventory index 0), Mouse1 does not start aiming and shows no crosshair.
		w.Do("key Mouse1 down", "key Mouse1 up", "wait 1");
		Assert.False(loco.isAiming);
		Assert.DoesNotContain("Crosshair: +", Commands.Screen());
		// The drag selects the rifle first, so the same Mouse1 toggle now aims.
		w.Do("drag SlideSelector 100", "wait 0.5", "key Mouse1 down", "key Mouse1 up", "wait 1");
		Assert.True(loco.isAiming);
		Assert.Contains("Crosshair: +", Commands.Screen());
		// While aiming, the camera sits at aimCameraOffset.
		Near(loco.aimCameraOffset, CameraOffset);
		w.Do("key Mouse1 down", "key Mouse1 up", "wait 1");
		Assert.False(loco.isAiming);
		Assert.DoesNotContain("Crosshair: +", Commands.Screen());
		// Releasing aim moves the camera back to baseCameraOffset.
		Near(loco.baseCameraOffset, CameraOffset);
	}

	[Fact]
	public void J13_Fire1_HipFiresAfterAQuarterSecond_AimedAtOnce()
	{
		World w = Match.Start();
		w.Do("drag SlideSelector 100", "wait 0.5");
		Gun gun = World.Get<PlayerInventory>().currentProxy.GetComponent<Gun>();
		// Fire1 held without aiming shows the crosshair at once, but at 0.2 s no round has left
		// the clip yet.
		w.Do("key Fire1 down", "wait 0.2");
		Assert.Equal(30, gun.roundsLeft);
		Assert.Contains("Crosshair: +", Commands.Screen());
		// By 0.3 s the hip shot has fired, taking the clip from 30 to 29.
		w.Do("wait 0.1", "key Fire1 up");
		Assert.Equal(29, gun.roundsLeft);
		// Once aimed, a Fire1 press and release within one frame ("wait 0") fires at once, from 29
		// to 28.
		w.Do("wait 0.5", "key Mouse1 down", "key Mouse1 up", "wait 0.3", "key Fire1 down", "wait 0", "key Fire1 up");
		Assert.Equal(28, gun.roundsLeft);
	}

	[Fact]
	public void J13_E_DodgesOnRootMotionUntilTheDodgeTimeEnds()
	{
		World w = Match.Start();
		MotionController mc = World.Get<MotionController>();
		// Pressing E alone does not start the dodge; the release does.
		w.Do("key E down");
		Assert.False(mc.usingRootMotion());
		w.Do("key E up");
		Assert.True(mc.usingRootMotion());
		// The dodge plays on animator layer 1.
		Assert.Equal(Hash("Dodge"), mc.getCurrentAnimHash(1));
		// Root motion is checked 0.05 s before dodgeTime ends and again 0.05 s after, which
		// brackets the end from both sides.
		w.Wait(World.Get<LocomotiveAbility>().dodgeTime - 0.05f);
		Assert.True(mc.usingRootMotion());
		w.Wait(0.1f);
		Assert.False(mc.usingRootMotion());
	}

	[Fact]
	public void J13_SteppingOffTheLedge_FallsAndLands()
	{
		World w = Match.Start();
		MotionController mc = World.Get<MotionController>();
		// Walking forward for 1.7 s carries the body off the ledge; a y between -1 and -0.01 means
		// it is part way down.
		w.Do("axis Vertical 1", "wait 1.7", "axis Vertical 0");
		Assert.InRange(Body.position.y, -1f, -0.01f);
		// The fall state comes 0.3 s after leaving the ground, the landing 2 lower.
		bool fell = false;
		// Steps one frame at a time, for at most 60 frames, until y nears -2, and records whether
		// layer 1 showed Fall on any frame, since that state may last only briefly.
		for (int i = 0; i < 60 && Body.position.y > -1.99f; i++, Engine.Step()) fell |= mc.getCurrentAnimHash(1) == Hash("Fall");
		Assert.True(fell);
		w.Do("wait 0.2");
		// The lower ground is at y = -2, and Land plays on layer 0, not on layer 1.
		Near(-2f, Body.position.y);
		Assert.Equal(Hash("Land"), mc.getCurrentAnimHash(0));
	}

	[Fact]
	public void J13_CrouchPressedInTheAir_CrouchesOnLanding_StandRestoresTheCamera()
	{
		World w = Match.Start();
		LocomotiveAbility loco = World.Get<LocomotiveAbility>();
		Vector3 stand = CameraOffset;
		// Crouch is pressed while still falling; the 1 s wait covers the landing.
		w.Do("axis Vertical 1", "wait 1.7", "axis Vertical 0", "key Crouch down", "key Crouch up", "wait 1");
		Near(-2f, Body.position.y);
		Assert.Equal(LocomotiveAbility.CharacterState.Crouch, loco.state);
		Near(stand + loco.crouchOffset, CameraOffset);
		w.Do("key Crouch down", "key Crouch up", "wait 1");
		Near(stand, CameraOffset);
	}

	[Fact]
	public void J14_SlideDragPastHalf_SwitchesToNextWeaponFromHolsterToHand_AmmoHud()
	{
		World w = Match.Start();
		PlayerInventory inv = World.Get<PlayerInventory>();
		// A drag of 85 leaves the selection at index 0; only the drag of 100 switches weapons.
		w.Do("drag SlideSelector 85");
		Assert.Equal(0, inv.currIndex);
		w.Do("drag SlideSelector 100");
		WeaponObject rifle = inv.currentProxy;
		Assert.Equal("Weapon_rifle(Clone)", rifle.name);
		// Right after the switch, the rifle is still parented to LegHolster; 0.4 s later it is in
		// RightHand.
		Assert.Equal("LegHolster", rifle.transform.parent.name);
		w.Do("wait 0.4");
		Assert.Equal("RightHand", rifle.transform.parent.name);
		// The HUD shows the clip (30) in CurrAmmo and the reserve (120) in MaxAmmo.
		Assert.Equal("30", World.TextOf("CurrAmmo"));
		Assert.Equal("120", World.TextOf("MaxAmmo"));
		// The next drag moves on to the pistol, sends the rifle back to LegHolster, and the HUD
		// shows the pistol's 12.
		w.Do("drag SlideSelector 100", "wait 0.4");
		Assert.Equal("Weapon_pistol(Clone)", inv.currentProxy.name);
		Assert.Equal("LegHolster", rifle.transform.parent.name);
		Assert.Equal("12", World.TextOf("CurrAmmo"));
	}

	[Fact]
	public void J14_Alpha2AndAlpha1_SwitchWeaponsAsTheSlideDoes_AndTellTheOtherPlayers()
	{
		World w = Match.Start();
		PlayerInventory inv = World.Get<PlayerInventory>();
		int told = 0;
		// The handler counts weaponChangeEvent; each key switch raises it once, so the two
		// switches give 2.
		inv.ivenEvents.weaponChangeEvent += i => told++;
		w.Do("key Alpha2 down", "key Alpha2 up", "wait 0.4");
		Assert.Equal("Weapon_rifle(Clone)", inv.currentProxy.name);
		Assert.Equal("30", World.TextOf("CurrAmmo"));
		w.Do("key Alpha1 down", "key Alpha1 up", "wait 0.4");
		Assert.Equal(0, inv.currIndex);
		Assert.Equal(2, told);
	}

	[Fact]
	public void J14_Shotgun_AmmoHudCountsRoundsPerPellet_AShotSpendsAPelletEach()
	{
		// The shotgun chosen in the loadout first.
		World w = Match.Start(1, "click LoadoutButton", "click NextButton", "click BuyButton", "wait 0.5", "click SelectButton", "click LoadoutBackButton");
		// Aimed here takes the shotgun, because the loadout steps made it the primary.
		Gun gun = Aimed(w);
		Assert.Equal(8, gun.gunData.pelletCount);
		// The HUD divides rounds by pelletCount: 6 shown with 8 pellets means roundsLeft is 48
		// before the shot.
		Assert.Equal("6", World.TextOf("CurrAmmo"));
		Assert.Equal("24", World.TextOf("MaxAmmo"));
		w.Do("key Fire1 down", "wait 0", "key Fire1 up");
		// One shot spends a round per pellet: 48 − 8 = 40, which the HUD shows as 5.
		Assert.Equal(40, gun.roundsLeft);
		Assert.Equal("5", World.TextOf("CurrAmmo"));
		// Each pellet is its own GunBullet object, so one shot gives eight.
		Assert.Equal(8, Object.FindObjectsOfType<GunBullet>().Length);
	}

	[Fact]
	public void J14_Bullet_TravelsAndHitsTheWall_PooledDecalAndHitEffectWithItsSound()
	{
		World w = Match.Start();
		Aimed(w);
		w.Do("key Fire1 down", "wait 0", "key Fire1 up");
		// FindObjectOfType returns an active bullet, which is the one just fired.
		Transform bullet = Object.FindObjectOfType<GunBullet>().transform;
		float z = bullet.position.z;
		w.Do("wait 0");
		// After one frame the bullet has moved at least 4 forward but has not passed the wall face
		// near z 19.5.
		Assert.InRange(bullet.position.z, z + 4f, 19.5f);
		w.Do("wait 0.1");
		// Within 0.1 s it has hit the wall and been deactivated.
		Assert.False(bullet.gameObject.activeSelf);
		GameObject decal = Commands.Find("BulletDecal(Clone)"), hit = Commands.Find("BulletHit(Clone)");
		// The decal is placed on the wall face at z ≈ 19.49, and the hit effect at the same point.
		Near(19.49f, decal.transform.position.z);
		Near(decal.transform.position, hit.transform.position);
		AudioSource sound = hit.GetComponent<AudioSource>();
		Assert.Equal("ConcreteImpact", sound.clip.name);
		Assert.True(sound.isPlaying);
		// The hit effect is gone after 1 s while the decal stays; after 10 s in all, the decal is
		// deactivated and parented back under PoolManager.
		w.Wait(1);
		Assert.False(hit.activeSelf);
		Assert.True(decal.activeSelf);
		w.Wait(9);
		Assert.False(decal.activeSelf);
		Assert.Same(PoolManager.Instance.transform, decal.transform.parent);
		// The pool hands the same bullet and decal out again.
		w.Do("key Fire1 down", "wait 0", "key Fire1 up");
		// The same bullet object is active again, so it came back out of the pool.
		Assert.True(bullet.gameObject.activeSelf);
		w.Do("wait 0.1");
		Assert.True(decal.activeSelf);
	}

	[Fact]
	public void J14_ImpactWithoutSounds_StillLeavesDecalAndHitEffect()
	{
		World w = Match.Start();
		// The wall's impact entry as configured with no sounds.
		var impacts = (System.Collections.IDictionary)typeof(ImpactManager).GetField("impactObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ImpactManager.Instance);
		object concrete = impacts["Concrete (Instance)"];
		// An empty clip array means the entry has no sounds to pick from.
		typeof(ImpactManager.ImpactInfo).GetField("sound").SetValue(concrete, new AudioClip[0]);
		// The entry is written back because reading a value type through IDictionary yields a
		// boxed copy; without this step, the edited sound field would not reach the dictionary.
		impacts["Concrete (Instance)"] = concrete;
		Aimed(w);
		w.Do("key Fire1 down", "wait 0", "key Fire1 up", "wait 0.2");
		// The bullet went back to the pool at the hit, after its decal and hit effect.
		Assert.Empty(Object.FindObjectsOfType<GunBullet>());
		Assert.True(Commands.Find("BulletDecal(Clone)").activeSelf && Commands.Find("BulletHit(Clone)").activeSelf);
		// The hit effect's AudioSource stays silent.
		Assert.False(Commands.Find("BulletHit(Clone)").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void J14_HeldFire_OneRoundPerFireRate_EmptyClipReloadsFromReserveAfterReloadTime()
	{
		World w = Match.Start();
		Gun gun = Aimed(w);
		// Fire1 stays held through the whole loop and the reload that follows.
		w.Do("key Fire1 down");
		w.Wait(1);
		// Rounds spent in 1 s should be about 1/fireRate, allowing two fewer or one more for frame
		// rounding and the first shot. With fireRate 0.1, anything from 8 to 11 passes.
		Assert.InRange(30 - gun.roundsLeft, (int)(1f / gun.gunData.fireRate) - 2, (int)(1f / gun.gunData.fireRate) + 1);
		// Steps frame by frame, for at most 600 frames, until the clip is empty.
		for (int i = 0; i < 600 && gun.roundsLeft > 0; i++) Engine.Step();
		Assert.Equal(0, gun.roundsLeft);
		Assert.True(gun.isReloading());
		// Just before reloadTime ends the clip is still 0, and no bullets are in flight even
		// though Fire1 is still held.
		w.Wait(gun.gunData.reloadTime - 0.05f);
		Assert.Equal(0, gun.roundsLeft);
		Assert.Empty(Object.FindObjectsOfType<GunBullet>());
		w.Do("key Fire1 up");
		w.Wait(0.1f);
		// The reload moves a full 30 from 120 into the clip, leaving a reserve of 90, which
		// MaxAmmo shows.
		Assert.Equal(30, gun.roundsLeft);
		Assert.Equal(90, gun.ammoReserve);
		Assert.Equal("90", World.TextOf("MaxAmmo"));
	}

	[Fact]
	public void J14_Tap_ReloadsTheMissingRoundsFromReserve_NoMoreThanItHolds()
	{
		World w = Match.Start();
		Gun gun = Aimed(w);
		// Reloading with a full clip does not start a reload.
		w.Do("click ReloadButton");
		Assert.False(gun.isReloading());
		w.Do("key Fire1 down", "wait 0.5", "key Fire1 up");
		int left = gun.roundsLeft;
		w.Do("click ReloadButton");
		w.Wait(gun.gunData.reloadTime);
		Assert.Equal(30, gun.roundsLeft);
		// The reserve loses exactly the missing rounds: if 25 were left, 5 move over and the
		// reserve becomes 115.
		Assert.Equal(120 - (30 - left), gun.ammoReserve);
		Assert.Equal("30", World.TextOf("CurrAmmo"));
		// As if most of the reserve were spent: only what is left moves over.
		gun.ammoReserve = 3;
		w.Do("key Fire1 down", "wait 0.5", "key Fire1 up", "click ReloadButton");
		left = gun.roundsLeft;
		w.Wait(gun.gunData.reloadTime);
		// Only the 3 in reserve move over: 25 left becomes 28, and the reserve reaches 0.
		Assert.Equal(left + 3, gun.roundsLeft);
		Assert.Equal(0, gun.ammoReserve);
		Assert.Equal("0", World.TextOf("MaxAmmo"));
		// With an empty reserve, ReloadButton does not start a reload.
		w.Do("click ReloadButton");
		Assert.False(gun.isReloading());
	}

	[Fact]
	public void J15_CombatAbility_HitsTheZombieInItsSensor_ThenBackToLocomotion()
	{
		World w = Match.Start();
		ZombieAI zombie = Commands.Find("Zombie1").GetComponent<ZombieAI>();
		// The melee sensor sits 1 ahead of the Player root at the spawn point.
		zombie.transform.position = new Vector3(0f, 0f, 1.5f);
		// SetAbility starts the punch at once, without any key press.
		Pc.SetAbility(Type.Combat);
		// The hit is checked before and after 0.2 s, so it must land between 0.2 and 0.4 s.
		w.Wait(0.2f);
		Assert.NotEqual(ZombieAI.ZombieState.TakeDamage, zombie.zombieState);
		w.Wait(0.2f);
		Assert.Equal(ZombieAI.ZombieState.TakeDamage, zombie.zombieState);
		Assert.Equal(Type.Combat, Pc.currentAbilityType);
		// About 1.1 s after starting, the ability has returned to Locomotive, with only locomotion
		// active.
		w.Wait(0.7f);
		Assert.Equal(Type.Locomotive, Pc.currentAbilityType);
		Assert.True(Pc.GetAbility(Type.Locomotive).abilityActive);
		Assert.False(Pc.GetAbility(Type.Combat).abilityActive);
	}

	[Fact]
	public void J15_Fire1_ChainsTheNextSwingOnlyInsideTheWindow()
	{
		World w = Match.Start();
		MotionController mc = World.Get<MotionController>();
		Pc.SetAbility(Type.Combat);
		// Fire1 at 0.15 s is too early to chain another swing, so 0.9 s later the player is back
		// in locomotion.
		w.Do("wait 0.15", "key Fire1 down", "key Fire1 up");
		w.Wait(0.9f);
		Assert.Equal(Type.Locomotive, Pc.currentAbilityType);
		Pc.SetAbility(Type.Combat);
		// Records the first swing's state so the chained swing can be told apart from it.
		int first = mc.getCurrentAnimHash(1);
		// Fire1 at 0.4 s falls inside the window, so at 0.9 s combat is still running, now with
		// the next swing.
		w.Do("wait 0.4", "key Fire1 down", "key Fire1 up");
		w.Wait(0.5f);
		Assert.Equal(Type.Combat, Pc.currentAbilityType);
		// Except removes the first swing from the two punches, so only the other punch passes.
		Assert.Contains(mc.getCurrentAnimHash(1), new[] { Hash("PunchLeft"), Hash("PunchRight") }.Except(new[] { first }));
		w.Wait(1);
		Assert.Equal(Type.Locomotive, Pc.currentAbilityType);
	}

	[Fact]
	public void J16_VaultAbility_MatchesLedgeAndLandingPoints_ThenBackToLocomotion()
	{
		World w = Match.Start();
		VaultAbility vault = World.Get<VaultAbility>();
		// Places the body in front of the lowest obstacle, the one at x = 3.
		Body.position = new Vector3(3f, 0f, 1.5f);
		w.Do("wait 0.1");
		// After one frame, AbilityCheck finds the ledge and places ledgeGO on it.
		Assert.True(vault.AbilityCheck());
		Vector3 ledge = vault.ledgeGO.position;
		Near(new Vector3(3f, 0.8f, 2.75f), ledge);
		Enable(vault);
		bool onLedge = false;
		// Steps for at most 60 frames, until the vault ends, and records whether the body came
		// within 0.01 of the ledge point on any frame.
		for (int i = 0; i < 60 && vault.abilityActive; i++, Engine.Step()) onLedge |= (Body.position - ledge).magnitude < 0.01f;
		Assert.True(onLedge);
		// The vault ends on the ground, depthSpace beyond the ledge, at landGO.
		Near(new Vector3(3f, 0f, ledge.z + vault.depthSpace), Body.position);
		Near(Body.position, vault.landGO.position);
		Assert.Equal(Type.Locomotive, Pc.currentAbilityType);
		Assert.False(vault.abilityActive);
		// The vault hands control back with the CharacterController enabled again.
		Assert.True(Pc.characterController.enabled);
		// The IK layer the vault turned off comes back at its damp rate; a damped fade stops at the weight asked for.
		int ik = (int)MotionController.ExtraLayers.IK;
		Animator anim = Body.GetComponent<Animator>();
		w.Wait(0.5f);
		Near(1f, anim.GetLayerWeight(ik));
		// Target 0.5 at rate 2: 0.1 s later the weight is about 1 − 2 × 0.1 = 0.8, and 0.5 s after
		// that it holds at 0.5 instead of going lower.
		World.Get<MotionController>().SetLayerWeight(ik, 0.5f, 2f);
		w.Wait(0.1f);
		Near(0.8f, anim.GetLayerWeight(ik), 0.04f);
		w.Wait(0.5f);
		Near(0.5f, anim.GetLayerWeight(ik));
	}

	[Fact]
	public void J16_AbilityCheck_ChoosesTheVaultTypeFromTheHeight_ClimbWithGroundBehind()
	{
		World w = Match.Start();
		VaultAbility vault = World.Get<VaultAbility>();
		// At the spawn point there is nothing to vault.
		Assert.False(vault.AbilityCheck());
		// Obstacle height grows with x. The last spot is on the lower ground (y −2), facing back
		// at the ledge with yaw 180.
		var spots = new (Vector3 at, float yaw, VaultAbility.VaultType type)[]
		{
			(new Vector3(3f, 0f, 1.5f), 0f, VaultAbility.VaultType.LowVault),
			(new Vector3(6f, 0f, 1.5f), 0f, VaultAbility.VaultType.MediumVault),
			(new Vector3(9f, 0f, 1.5f), 0f, VaultAbility.VaultType.HighVault),
			(new Vector3(0f, -2f, 7.5f), 180f, VaultAbility.VaultType.HighClimb)
		};
		foreach (var s in spots)
		{
			// Both position and yaw are set, so the check runs from that spot facing the obstacle.
			Body.SetPositionAndRotation(s.at, Quaternion.Euler(0f, s.yaw, 0f));
			w.Do("wait 0.1");
			// The expected type is passed as the failure message, so a failure names the spot that
			// failed.
			Assert.True(vault.AbilityCheck(), s.type.ToString());
			Assert.Equal(s.type, vault.currentType);
		}
	}

	[Fact]
	public void J16_DriverAndInteract_BackToLocomotionOnUseAfterTheirDelay_CoverDoesNothing()
	{
		World w = Match.Start();
		Ability loco = Pc.GetAbility(Type.Locomotive);
		// Driver hands back to locomotion after 0.5 s of Use held, and Interact after 1 s.
		foreach (var (a, delay) in new (Ability, float)[] { (World.Get<DriverAbility>(), 0.5f), (World.Get<InteractAbility>(), 1f) })
		{
			Enable(a);
			w.Do("key Use down");
			// Checked 0.05 s before the delay and 0.05 s after it.
			w.Wait(delay - 0.05f);
			Assert.Same(a, Pc.currentAbility);
			w.Wait(0.1f);
			Assert.Same(loco, Pc.currentAbility);
			Assert.False(a.abilityActive);
			Assert.True(loco.abilityActive);
			// Use is released before the next ability is switched on, so its hold starts fresh.
			w.Do("key Use up");
		}
		CoverAbility cover = World.Get<CoverAbility>();
		Vector3 at = Body.position, offset = CameraOffset;
		Enable(cover);
		// With cover active, forward movement, Use and Crouch held for 1 s move neither the body
		// nor the camera.
		w.Do("axis Vertical 1", "key Use down", "key Crouch down", "wait 1");
		Assert.True(cover.abilityActive);
		Near(at, Body.position);
		Near(offset, CameraOffset);
	}
}
