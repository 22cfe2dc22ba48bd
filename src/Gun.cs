/*
 * Base firearm that owns clip and reserve counts, fires single rounds by a short raycast or a
 * pooled bullet, reloads in a named coroutine, and drives muzzle flash, sound, camera kick and the
 * ammo HUD. WeaponObject calls InitializeWeapon to bind itself and load the gun data, then routes
 * firing through the overridable Fire and reloads through ReloadGun. The coroutine reports back
 * through weaponObject.Reloaded. HUD counts are rounds divided by pelletCount, so one multi-pellet
 * shot reads as one.
 */
using UnityEngine;
using System.Collections;

public class Gun : MonoBehaviour {
	[Header("Weapon Data")]
	public gunData gunData;
	public bool isPrimary = true;
	public Vector3 shakeForce;
	
	[Space(5)]	
	[Header("Sound")]
	public AudioClip fireSound;
	
	[Space(5)]
	[Header("Muzzle")]
	public GameObject MuzzleGo;
	[Space(2)]
	public SpriteRenderer muzzleFlash;
	public SpriteRenderer sideMuzzle;
	public SpriteRenderer topMuzzle;
	[Space(3)]
	public Sprite[] randomMuzzleSideSprite;
	public Sprite[] randomMuzzleSprite;
	
	[Space(5)]
	[Header("Gameobject")]
	public GameObject bullet;

	protected Transform myTransform;
	protected WeaponObject weaponObject;
	protected PlayerController playerController;
	protected MotionController motionController;

	private Transform shootPoint;

	protected Weapon weapon;

	public int roundsLeft;
	public int ammoReserve;

	protected AudioSource audioSource;		
	private bool isMultiplayer;
	
	protected bool initialize = false;
	protected bool selected = false;
	protected float nextFireTime = 0;

	private float checkLenght = 2f;

	protected bool _isReloading = false;

	/// <summary>
	/// Integer division: 24 rounds with pelletCount 8 reads as 3 shots; 23 would read as 2.
	/// </summary>
	protected virtual int currRoundsLeft{
		get{return (roundsLeft / gunData.pelletCount);	}
	}

	protected virtual int maxRoundsLeft{
		get{return (ammoReserve / gunData.pelletCount);	}
	}

	private bool isMine = false;

	protected void Awake()
	{
		//Set up the references.
		audioSource = GetComponent<AudioSource> ();
		audioSource.clip = fireSound;
		shootPoint = MuzzleGo.transform;
		isMultiplayer = GameManager.Instance.isMultiplayer;

	}
	
	protected virtual void Start(){
		roundsLeft = gunData.roundsPerClip;
		ammoReserve = gunData.ammoReserve;

		// The two shootPoint terms cancel, leaving the length of transform.forward * 0.75, which
		// is 0.75 for a unit forward vector, so checkLenght becomes 0.95.
		checkLenght = Mathf.Abs ((shootPoint.position + transform.forward*0.75f - shootPoint.position).magnitude) + 0.2f;
		MuzzleGo.SetActive (false);
	}

	private void Update(){
	}

	public virtual bool Fire(){
		return false;
	}
	
	public void proxyFire(){
		PlayFireSound ();
		showMuzzleFlash();
	}

	public virtual void syncFire(){
		PlayFireSound ();
		showMuzzleFlash ();
	}

	public void PlayFireSound(){
		SoundManager.PlaySound (audioSource);
	}
	
	protected virtual void FireOneShot(){

		if (roundsLeft > 0) {
			RaycastHit hit;
			
			// The ray starts 0.75 behind the muzzle and reaches 0.2 past it, so it only catches
			// surfaces touching or just in front of the barrel; such hits get an impact effect and
			// no bullet is spawned.
			if (Physics.Raycast (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward,
			                   out hit, checkLenght, ImpactManager.Instance.bulletLayerMask)) {
				LocalHit (hit);
				
				Debug.DrawRay (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward * checkLenght, Color.green, 1f);
			}else{
				Debug.DrawRay (shootPoint.position - shootPoint.forward * 0.75f, shootPoint.forward * checkLenght, Color.red, 1f);

				Vector3 dirOffset = SprayDirection();
				// Otherwise aim through the screen centre nudged by the spray offset; a hit within
				// 40 units sets the direction from muzzle to that point, else the camera rig's far
				// aim target, shifted by the same offset in its local space, is used.
				Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width/2f, Screen.height/2f, 0)+dirOffset);

				Vector3 direction = Vector3.zero;

				Transform farAimTarget = null;

				if(Physics.Raycast(ray, out hit, 40f, ImpactManager.Instance.bulletLayerMask)){
					direction = (hit.point - shootPoint.position).normalized;
				}else{
					farAimTarget = CameraRig.GetInstance().getFarAimTarget();
					Vector3 newOffsetLoc = farAimTarget.localPosition + dirOffset;
					direction = (farAimTarget.TransformPoint(newOffsetLoc) - shootPoint.position).normalized;
				}

				Quaternion shootRot = Quaternion.LookRotation(direction);

				GameObject bulletObjectGO = PoolManager.Spawn (bullet, shootPoint.position,	shootRot);
				
				GunBullet gunBullet = bulletObjectGO.GetComponent<GunBullet> ();
				
				// The bullet's forward comes from the spawn rotation, so setupBullet must follow
				// the spawn.
				gunBullet.setupBullet (gunData.weaponDamage, myTransform.position, gunData.range);
			}
			
			roundsLeft--;

			CameraRig.GetInstance().Kick(gunData.kickAmount);
			CameraRig.GetInstance().Shake(shakeForce);
			GameMenu.GetInstance().crossHair.Shoot();
			SlideSelector.GetInstance().UpdateCurrAmmo(currRoundsLeft);
			// Emptying the clip with reserve left requests a reload through WeaponObject, which
			// also plays the animation.
			if(roundsLeft <= 0){
				if(ammoReserve > 0){
					weaponObject.Reload();
				}
			}
		}
	}
	
	void LocalHit(RaycastHit hit)	{
		// Surfaces tagged Hitbox get no effect here; everything else gets one.
		if(  hit.transform.tag == "Hitbox"	){
		} else	{
			LocalImpact(hit);
		}
	}
	
	////WALL HIT
	void LocalImpact(RaycastHit hit)	{		// play sound/effect on the wall
		Vector3 impactPosition = hit.point + (hit.normal * 0.01f);
		ImpactManager.SpawnBulletHitEffect(impactPosition, hit.normal, hit.collider.material.name, hit.transform, isMultiplayer);
	}

	public void cancelReload(){
		// The coroutine was started by name, so it can be stopped by name; stopping it skips its
		// last lines, so the flag is cleared here.
		StopCoroutine ("Reload");
		_isReloading = false;
	}
	
	public void ReloadGun(){
		StopCoroutine ("Reload");
		StartCoroutine ("Reload");
	}

	public bool canReload(){
		return (!_isReloading && ammoReserve > 0 && roundsLeft < gunData.roundsPerClip);
	}

	public bool isReloading(){
		return _isReloading;
	}

	protected virtual IEnumerator Reload(){
		if (initialize && !_isReloading) {
			if (ammoReserve > 0) {
				_isReloading = true;
				// The shortfall is taken before the wait and capped by the reserve after it: clip
				// 30, 12 left, reserve 10 gives 18 capped to 10, ending with 22 in the clip and 0
				// in reserve.
				int roundsLost = gunData.roundsPerClip - roundsLeft;

				yield return new WaitForSeconds (gunData.reloadTime);

				if (ammoReserve < roundsLost) {
					roundsLost = ammoReserve;
				}

				roundsLeft += roundsLost;
				ammoReserve -= roundsLost;
				SlideSelector.GetInstance().UpdateAmmo(currRoundsLeft, maxRoundsLeft);
			}

			// Reached also when the reserve was empty, so WeaponObject still hears that the reload
			// ended.
			weaponObject.Reloaded ();
			_isReloading = false;
		}	
	}

	Vector3 SprayDirection()	{		
		// insideUnitSphere is narrowed to a Vector2, dropping z; with accuracy 0.8 the scale is 50
		// - 40 = 10, and accuracy 1 gives no spread.
		Vector2 randomPoint = Random.insideUnitSphere;		
		Vector3 spread = new Vector3(randomPoint.x , randomPoint.y);		
		return spread * (50 - (50 * gunData.accuracy));	
	}

	protected void showMuzzleFlash(){
		// Coroutines cannot start on an inactive GameObject, hence the check.
		if (gameObject.activeInHierarchy) {
			StartCoroutine ("MuzzleFlash");
		} else {
			Debug.Log("Object is disabled");
		}
	}
	
	IEnumerator MuzzleFlash()	{	
		muzzleFlash.sprite = randomMuzzleSprite[Random.Range(0,randomMuzzleSprite.Length)];
		sideMuzzle.sprite = randomMuzzleSideSprite[Random.Range(0,randomMuzzleSideSprite.Length)];
		topMuzzle.sprite = randomMuzzleSideSprite[Random.Range(0,randomMuzzleSideSprite.Length)];

		MuzzleGo.SetActive (true);

		// WaitForSeconds resumes on a later frame, so the flash shows for at least one frame.
		yield return new WaitForSeconds(0.004f);
		MuzzleGo.SetActive (false);
	}

	public void ResetWeapon(){
		if (_isReloading) {
			cancelReload();
		}

		roundsLeft = gunData.roundsPerClip;
		ammoReserve = gunData.ammoReserve;
	}

	public void Select(bool _select){
		selected = _select;
		if (selected) {
			if(isMine){
				SlideSelector.GetInstance ().UpdateAmmo (currRoundsLeft, maxRoundsLeft);
				SlideSelector.GetInstance ().ShowAmmoCount (true);
			}
		}
	}

	public void Deselect(){
		selected = false;
	}

	public void InitializeWeapon(WeaponObject _itemProxy, Transform _myTransform, int wepIndex, bool _isMine){
		weaponObject = _itemProxy;
		myTransform = _myTransform;
		isMine = _isMine;

		// Replaces the inspector gunData with the entry at wepIndex in the primary or secondary
		// list; setting initialize afterwards is what lets Reload run.
		gunData = isPrimary ? WeaponManager.GetInstance ().primaryWeapons [wepIndex].GunData : WeaponManager.GetInstance ().secondaryWeapons[wepIndex].GunData;

		initialize = true;
	}
}
