/*
 * Builds the match scene in code. It sets animation state names and vault motions on the hash
 * handler, adds the damage HUD and pool, impact effects and the camera rig, and builds the game
 * menu pages with crosshair and weapon selector. It then adds the network match manager with its
 * single spawn point, and the level geometry with one zombie. Fields are filled directly, and
 * later steps reuse instances made earlier, such as the concrete and flesh materials shared by
 * impacts and colliders. Each helper below builds one kind of object and returns it for further
 * setup.
 */
using System.Collections.Generic;
using GameMenuSpace;
using UnityEngine;
using UnityEngine.UI;

// Scene 3, the match: managers, game menu and HUD, camera rig, the level (ground, vault walls, a ledge) and zombies.
public static partial class Scenes
{
	static void Game()
	{
		MecanimHashHandler hash = Make.Add<MecanimHashHandler>("MecanimHashHandler");
		// Each state is a MotionAnimationData holding only its state name; the Vault, HighVault
		// and Climb names also match the three MecAnim motions made next.
		hash.playerHash = new PlayerMecanimHash
		{
			sIdle = S("Idle"), sMove = S("Move"), sAim = S("Aim"), s_pAim = S("PistolAim"), cFreeMove = S("CrouchMove"),
			cAimMove = S("CrouchAim"), baseState = S("Base State"), dodgeAnim = S("Dodge"), fall = S("Fall"), longFall = S("LongFall"),
			shortFall = S("ShortFall"), land = S("Land"), Equip = S("Equip"), UnEquip = S("UnEquip"), Unarmed = S("Unarmed"),
			rifleFire = S("RifleFire"), revolverFire = S("RevolverFire"), shotgunFire = S("ShotgunFire"), pistolFire = S("PistolFire"),
			rifleReload = S("RifleReload"), revolverReload = S("RevolverReload"), pistolReload = S("PistolReload"), driveLoop = S("DriveLoop"),
			deathAnims = new List<MotionAnimationData> { S("DeathForward"), S("DeathBackward") },
			mecAnim = new List<MotionAnimationData> { S("Vault"), S("HighVault"), S("Climb") }
		};
		hash.vaultAnim = Vault("VaultMotion", hash.transform, "Vault");
		hash.highVault = Vault("HighVaultMotion", hash.transform, "HighVault");
		hash.climb = Vault("ClimbMotion", hash.transform, "Climb");

		GameObject hud = Make.Object("DamageHUD");
		hud.AddComponent<bl_HudDamageManager>();
		hud.AddComponent<bl_IndicatorManager>();
		Make.Add<PoolManager>("PoolManager");

		PhysicMaterial concrete = new PhysicMaterial("Concrete"), flesh = new PhysicMaterial("Flesh");
		ImpactManager impact = Make.Add<ImpactManager>("ImpactManager");
		impact.gameObject.AddComponent<PhotonView>();
		impact.bulletImpactInfo = new List<ImpactManager.ImpactInfo> { Impact(concrete), Impact(flesh) };
		// Bit 0 is the default layer of the ground and target wall, so bullets hit default, vault,
		// hitbox and zombie layers: 1 + 256 + 512 + 2048 = 2817.
		impact.bulletLayerMask = 1 | 1 << Prefabs.VaultLayer | 1 << Prefabs.HitboxLayer | 1 << Prefabs.ZombieLayer;

		CameraRig rig = Make.Add<CameraRig>("CameraRig");
		// The camera hangs under a Pivot child of the rig, at the same offset the player's
		// locomotion ability uses as its base camera offset.
		Camera cam = Make.Add<Camera>("MainCamera", Make.Object("Pivot", rig.transform).transform);
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0.5f, 0.2f, -2.5f);

		GameMenu menu = Make.Add<GameMenu>("GameMenu");
		Page spawn = Make.Add<Page>("SpawnMenu", menu.transform);
		Make.Button("SpawnButton", spawn.transform, () => MatchNetworkManager.Instance.Spawn());
		Page play = Make.Add<Page>("GamePlayMenu", menu.transform);
		GameOverPage over = Make.Add<GameOverPage>("GameOver", menu.transform);
		// Kept in win, draw, loss order, each text on its own object under the game-over page.
		over.winnerGO = new[]
		{
			Make.Text("WinText", over.transform, "You win").gameObject,
			Make.Text("DrawText", over.transform, "Draw").gameObject,
			Make.Text("LossText", over.transform, "You lose").gameObject
		};
		// Pairs each of the three pages, all children of the menu object, with its Pages value.
		menu.allPageMenu = new List<PageMenu>
		{
			new PageMenu { page = spawn, pageType = Pages.SpawnMenu },
			new PageMenu { page = play, pageType = Pages.GamePlayMenu },
			new PageMenu { page = over, pageType = Pages.GameOver }
		};
		Text cross = Make.Text("Crosshair", play.transform, "+");
		MotionAnimator crossAnim = cross.gameObject.AddComponent<MotionAnimator>();
		crossAnim.animator = cross.gameObject.AddComponent<Animator>();
		menu.crossHair = new CrosshairController
		{
			crosshairGO = cross.gameObject, HitmarkerGO = Make.Text("Hitmarker", play.transform, "x").gameObject, animator = crossAnim
		};

		SlideSelector slide = Make.Add<SlideSelector>("WeaponSlide", play.transform);
		slide.selector = Widget("SlideSelector", slide.transform);
		// The fist slot is a plain object with no Image, unlike the two weapon slots; all three
		// start inactive.
		slide.selector.icon = new[]
		{
			Make.Object("FistIcon", slide.selector.transform, false), Make.Add<Image>("PrimaryIcon", slide.selector.transform, false).gameObject,
			Make.Add<Image>("SecondaryIcon", slide.selector.transform, false).gameObject
		};
		slide.background = Widget("SelectorBackground", slide.transform);
		slide.ammoGO = Make.Object("AmmoCount", slide.transform);
		slide.currAmmo = Make.Text("CurrAmmo", slide.ammoGO.transform);
		slide.maxAmmo = Make.Text("MaxAmmo", slide.ammoGO.transform);
		// The click reaches the selector through SlideSelector.Instance rather than the local
		// slide, so that instance must be set by the time the button is pressed.
		Make.Button("ReloadButton", play.transform, () => SlideSelector.Instance.Tap());

		Transform spawnPoint = Make.Object("SpawnPoint").transform;
		MatchNetworkManager match = Make.Add<MatchNetworkManager>("MatchNetworkManager");
		match.gameObject.AddComponent<PhotonView>();
		// One spawn point, left at the world origin because its transform is never moved.
		match.spawnPoints = new[] { spawnPoint };

		// The player spawns at the origin facing +z on a deck 2 high (its edge at z 6 is the ledge), vault walls on it at z 3.
		Box("Ground", new Vector3(0f, -2.5f, 0f), new Vector3(80f, 1f, 80f), 0, concrete);
		// The box spans y -2 to 0 and z -20 to 6, so its top is the deck at height 0, and
		// VaultLayer puts its edge within the vault ability's mask.
		Box("Ledge", new Vector3(0f, -1f, -7f), new Vector3(40f, 2f, 26f), Prefabs.VaultLayer, concrete);
		Box("TargetWall", new Vector3(0f, 2f, 20f), new Vector3(40f, 8f, 1f), 0, concrete);
		// Each wall's center y is half its height, so all rest on the deck at y 0 and reach 0.8,
		// 1.5 and 2, giving three vault heights.
		Box("LowWall", new Vector3(3f, 0.4f, 3f), new Vector3(1.5f, 0.8f, 0.5f), Prefabs.VaultLayer, concrete);
		Box("MediumWall", new Vector3(6f, 0.75f, 3f), new Vector3(1.5f, 1.5f, 0.5f), Prefabs.VaultLayer, concrete);
		Box("HighWall", new Vector3(9f, 1f, 3f), new Vector3(1.5f, 2f, 0.5f), Prefabs.VaultLayer, concrete);
		// The zombie stands on the ground top at y -2, beyond the ledge edge at z 6.
		Zombie("Zombie1", new Vector3(-4f, -2f, 12f), flesh);
	}

	/// <summary>
	/// Wraps a state name; no other field is set.
	/// </summary>
	static MotionAnimationData S(string state) { return new MotionAnimationData { stateName = state }; }

	// The hand goes to the ledge first, then the body to the landing point (which needs ground).
	static MecAnim Vault(string name, Transform parent, string state)
	{
		MecAnim m = Make.Add<MecAnim>(name, parent);
		m.matchMotions = new List<MatchMotion>
		{
			new MatchMotion
			{
				// Timings are fractions of the animation: the right hand matches over 0.05 to 0.35
				// and ends by 0.4, then the land point over 0.45 to 0.85, ending by 0.9, so the
				// two phases do not overlap.
				AnimName = state, matchRoot = new List<MatchRoot>
				{
					new MatchRoot { target = AvatarTarget.RightHand, timeRange = new Vector2(0.05f, 0.35f), endNormalizeTime = 0.4f },
					new MatchRoot { needGround = true, pointType = MatchRoot.PointType.landPoint, timeRange = new Vector2(0.45f, 0.85f), endNormalizeTime = 0.9f }
				}
			}
		};
		return m;
	}

	static ImpactManager.ImpactInfo Impact(PhysicMaterial material)
	{
		// Named after the material, so the sound becomes e.g. "ConcreteImpact"; the decal and hit
		// effect are the prefabs from Prefabs.Build, which has to have run first.
		return new ImpactManager.ImpactInfo
		{
			name = material.name, Material = material, decals = new[] { Prefabs.Decal }, hitEffects = new[] { Prefabs.HitEffect },
			sound = new[] { new AudioClip { name = material.name + "Impact" } }
		};
	}

	static SlideSelectorWidget Widget(string name, Transform parent)
	{
		// Created with a RectTransform up front, and a CanvasGroup is added beside the widget.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<SlideSelectorWidget>();
	}

	static BoxCollider Box(string name, Vector3 center, Vector3 size, int layer, PhysicMaterial material)
	{
		// Layer 0 is the default layer; the collider is centered on its object, which is moved to
		// center.
		BoxCollider box = Make.Add<BoxCollider>(name);
		box.transform.position = center;
		box.size = size;
		box.gameObject.layer = layer;
		box.sharedMaterial = material;
		return box;
	}

	static void Zombie(string name, Vector3 position, PhysicMaterial flesh)
	{
		BoxCollider body = Box(name, position, new Vector3(0.6f, 1.8f, 0.6f), Prefabs.ZombieLayer, flesh);
		// Raises the box so its bottom sits at the object's position: with height 1.8 it spans 0
		// to 1.8 locally.
		body.center = new Vector3(0f, 0.9f, 0f);
		body.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
		ZombieAI ai = body.gameObject.AddComponent<ZombieAI>();
		ai.range = new Vector2(10f, 20f);
		ai.motionAnimator = body.gameObject.AddComponent<MotionAnimator>();
		ai.motionAnimator.animator = body.gameObject.AddComponent<Animator>();
		// The sensor sits 1 unit up with radius 6 and detects only the player layer, mask 1 << 10
		// = 1024.
		ai.fovSensor = Prefabs.Sensor(name + "Sensor", body.transform, Vector3.up, 6f, 1 << Prefabs.PlayerLayer);
	}
}
