/*
 * Creates the project's prefabs in code and hands them out by name. Build resets the name cache,
 * then within one Engine.Build call makes the bullet, decal and hit-effect prefabs and registers
 * the player as the "Player" resource. WeaponObject, WeaponModel and CharacterModel go through
 * Made, which builds a prefab the first time its name is asked for and returns the cached one
 * afterwards. Build must run before any of these, since Made reads the dictionary it creates.
 * Sensor, Part and Hitbox build prefab children.
 */
using System;
using System.Collections.Generic;
using SensorToolkit;
using UnityEngine;

// The project's assets: the player ("Player" resource), character models, weapons, the bullet and the impact effects.
public static partial class Prefabs
{
	/// <summary>
	/// Masks use 1 &lt;&lt; layer; 2 is Unity's built-in Ignore Raycast layer.
	/// </summary>
	public const int VaultLayer = 8, HitboxLayer = 9, PlayerLayer = 10, ZombieLayer = 11, SensorLayer = 2;
	static Dictionary<string, GameObject> made;
	public static GameObject Bullet, Decal, HitEffect;

	public static void Build()
	{
		made = new Dictionary<string, GameObject>();
		Engine.Build(() =>
		{
			Bullet = Engine.NewPrefab("Bullet");
			Bullet.AddComponent<Rigidbody>();
			Bullet.AddComponent<TrailRenderer>();
			Bullet.AddComponent<GunBullet>();
			Decal = Engine.NewPrefab("BulletDecal");
			Decal.AddComponent<PoolMe>().despawnTime = 10f;
			HitEffect = Engine.NewPrefab("BulletHit");
			HitEffect.AddComponent<AudioSource>();
			HitEffect.AddComponent<PoolMe>().despawnTime = 1f;
			// Registered as a resource rather than kept in a field, so it is looked up by the name
			// "Player".
			Engine.AddResource("Player", Player());
		});
	}

	static GameObject Made(string name, Action<GameObject> build)
	{
		// The name is stored before build runs, so go holds the new prefab only if Engine.Build
		// runs the callback before returning; a second request for the same name returns the
		// stored object.
		if (!made.TryGetValue(name, out GameObject go))
			Engine.Build(() => build(made[name] = go = Engine.NewPrefab(name)));
		return go;
	}

	static Transform Part(string name, Transform parent, float x, float y, float z)
	{
		Transform t = Make.Object(name, parent).transform;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	public static TriggerSensor Sensor(string name, Transform parent, Vector3 position, float radius, int layers)
	{
		GameObject go = Make.Object(name, parent);
		// The sensor is its own child in SensorLayer with a trigger sphere; layers is a bit mask
		// such as 1 << ZombieLayer = 2048.
		go.layer = SensorLayer;
		go.transform.localPosition = position;
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = radius;
		TriggerSensor s = go.AddComponent<TriggerSensor>();
		s.DetectsOnLayers = layers;
		return s;
	}

	public static GameObject WeaponObject(string id, WeaponType type)
	{
		return Made("Weapon_" + id, w =>
		{
			// Melee uses the MeleeProxy component; global:: is needed because this method's name
			// hides the WeaponObject type.
			global::WeaponObject wo = type == WeaponType.Melee ? w.AddComponent<MeleeProxy>() : w.AddComponent<global::WeaponObject>();
			wo.weaponType = type;
			// Pistols fire as Pistol, other types as Shotgun if the id contains "shotgun" in any
			// case, else as Rifle: "shotgun" gives Shotgun and "rifle" gives Rifle.
			wo.fireType = type == WeaponType.Pistol ? global::WeaponObject.FireType.Pistol
				: id.ToLower().Contains("shotgun") ? global::WeaponObject.FireType.Shotgun : global::WeaponObject.FireType.Rifle;
			w.AddComponent<AudioSource>();
			// Non-melee weapons get SingleShot and melee the base Gun; isPrimary is false only for
			// pistols, so the Boot pistol and revolver are secondary.
			Gun gun = type == WeaponType.Melee ? w.AddComponent<Gun>() : w.AddComponent<SingleShot>();
			gun.isPrimary = type != WeaponType.Pistol;
			gun.fireSound = new AudioClip { name = id + "Fire" };
			gun.bullet = Bullet;
			gun.shakeForce = new Vector3(0.02f, 0.02f, 0f);
			// The muzzle sits 0.5 forward and holds the three flash renderers.
			Transform muzzle = Part("Muzzle", w.transform, 0f, 0f, 0.5f);
			gun.MuzzleGo = muzzle.gameObject;
			gun.muzzleFlash = Make.Add<SpriteRenderer>("MuzzleFlash", muzzle);
			gun.sideMuzzle = Make.Add<SpriteRenderer>("SideMuzzle", muzzle);
			gun.topMuzzle = Make.Add<SpriteRenderer>("TopMuzzle", muzzle);
			gun.randomMuzzleSprite = new[] { new Sprite() };
			gun.randomMuzzleSideSprite = new[] { new Sprite() };
		});
	}

	public static GameObject WeaponModel(string id)
	{
		// A model is an empty named prefab; the callback adds nothing.
		return Made("Model_" + id, m => { });
	}

	// Bones are named after HumanBodyBones; the chest (Spine's first child, bent by the spine angle) carries nothing.
	public static GameObject CharacterModel(string name)
	{
		return Made("Character_" + name, m =>
		{
			m.AddComponent<Animator>();
			m.AddComponent<CharacterController>();
			m.AddComponent<MotionController>();
			CharacterInfo ci = m.AddComponent<CharacterInfo>();
			// Heights from the root: hips 0.95, spine 1.10, chest and right hand 1.35, head 1.65;
			// the head and hand hang from the spine, not the chest.
			Transform hips = Part("Hips", m.transform, 0f, 0.95f, 0f);
			Transform spine = Part("Spine", hips, 0f, 0.15f, 0f);
			Part("Chest", spine, 0f, 0.25f, 0f);
			Part("Head", spine, 0f, 0.55f, 0f);
			ci.hand = Part("RightHand", spine, 0.25f, 0.25f, 0.35f);
			ci.backHolster = Part("BackHolster", spine, 0f, 0.3f, -0.2f);
			ci.legHolster = Part("LegHolster", hips, 0.2f, -0.1f, 0f);
			ci.cameraTransform = Part("CameraTarget", m.transform, 0f, 1.6f, 0f);
			// The pistol locator equals the RightHand part's local offset (0.25, 0.25, 0.35).
			ci.rifleAim = new HandLocator { HandPosition = new Vector3(0.2f, 0.3f, 0.4f) };
			ci.rifleDown = new HandLocator { HandPosition = new Vector3(0.25f, 0.1f, 0.3f) };
			ci.pistolLocator = new HandLocator { HandPosition = new Vector3(0.25f, 0.25f, 0.35f) };
			ci.bodyRenderer = Make.Add<SkinnedMeshRenderer>("Body", m.transform);
		});
	}

	static Hitbox Hitbox(string name, Transform parent, HumanBodyBones bone, Vector3 size)
	{
		// Each hitbox is a child on HitboxLayer tagged "Hitbox", a tag that must be defined in the
		// project.
		GameObject go = Make.Object(name, parent);
		go.layer = HitboxLayer;
		go.tag = "Hitbox";
		go.AddComponent<BoxCollider>().size = size;
		Hitbox h = go.AddComponent<Hitbox>();
		h.bodyMask = bone;
		return h;
	}

	// The abilities come in PlayerController.AbilityType order, then the ones it does not list.
	static GameObject Player()
	{
		GameObject p = Engine.NewPrefab("Player");
		p.AddComponent<PhotonView>();
		PlayerController pc = p.AddComponent<PlayerController>();
		// Three empty inventory slots.
		p.AddComponent<PlayerInventory>().pInventory = new List<WeaponItem> { new WeaponItem(), new WeaponItem(), new WeaponItem() };
		p.AddComponent<NetworkPlayer>();
		p.AddComponent<DamageReceiver>();
		pc.inputEvents = new List<PlayerController.InputEvent>();
		pc.transformHolder = Make.Object("ModelHolder", p.transform).transform;
		Transform a = pc.abilityHolder = Make.Object("Abilities", p.transform).transform;

		LocomotiveAbility loco = Make.Add<LocomotiveAbility>("LocomotiveAbility", a);
		loco.crouchOffset = new Vector3(0f, -0.5f, 0f);
		loco.baseCameraOffset = new Vector3(0.5f, 0.2f, -2.5f);
		loco.aimCameraOffset = new Vector3(0.6f, 0.1f, -1.2f);
		loco.fireCameraOffset = new Vector3(0.6f, 0.1f, -1.8f);

		CombatAbility combat = Make.Add<CombatAbility>("CombatAbility", a);
		// Combat targets only zombies: 1 << 11 = 2048, used for both the enemy mask and the melee
		// sensor.
		combat.enemyMask = 1 << ZombieLayer;
		combat.boxOffset = new Vector3(0f, 1f, 0f);
		combat.boxScale = new Vector3(0.3f, 0.5f, 0.3f);
		combat.cameraOffset = new Vector3(0.5f, 0.3f, -2f);
		combat.LAttack = new List<CombatMotionAnimationData> { new CombatMotionAnimationData { stateName = "PunchLeft" } };
		combat.RAttack = new List<CombatMotionAnimationData> { new CombatMotionAnimationData { stateName = "PunchRight" } };
		combat.triggerSensor = Sensor("MeleeSensor", combat.transform, new Vector3(0f, 1f, 1f), 1.2f, 1 << ZombieLayer);

		Make.Add<DodgeAbility>("DodgeAbility", a);
		Make.Add<DeathAbility>("DeathAbility", a).deathCam = new Vector3(0f, 1f, -3.5f);

		VaultAbility vault = Make.Add<VaultAbility>("VaultAbility", a);
		vault.VatableLayer = 1 << VaultLayer;
		vault.boxOffset = new Vector3(0f, 0.5f, 0f);
		vault.boxScale = new Vector3(0.3f, 0.3f, 0.1f);
		// Copies the locomotion base offset (0.5, 0.2, -2.5), the same offset the scene's main
		// camera starts at.
		vault.baseCameraOffset = loco.baseCameraOffset;
		vault.ledgeGO = Make.Object("LedgeMarker", vault.transform).transform;
		vault.landGO = Make.Object("LandMarker", vault.transform).transform;
		Make.Add<DriverAbility>("DriverAbility", a);
		Make.Add<InteractAbility>("InteractAbility", a).cameraOffset = new Vector3(0f, 0.5f, -2f);
		Make.Add<CoverAbility>("CoverAbility", a);

		HitboxController hc = pc.hitboxController = Make.Add<HitboxController>("Hitboxes", p.transform);
		// Two hitboxes on the head and spine bones; sizes are full box extents, 0.3 on each side
		// for the head.
		hc.allHitBox = new[]
		{
			Hitbox("HeadHitbox", hc.transform, HumanBodyBones.Head, Vector3.one * 0.3f),
			Hitbox("BodyHitbox", hc.transform, HumanBodyBones.Spine, new Vector3(0.6f, 0.9f, 0.4f))
		};
		pc._teamIndicator = Make.Add<TeamIndicator>("TeamIndicator", p.transform);
		// The indicator floats 2.3 above the player root.
		pc._teamIndicator.offset = new Vector3(0f, 2.3f, 0f);
		return p;
	}
}
