/*
 * Binds a Gun to a character: it parents the weapon to a holster or hand transform, plays fire and
 * reload animations through the MotionController, and switches left-hand IK around equips and
 * reloads. InitializeProxy must run before anything else, since it sets every reference and
 * initializes the gun. The proxy methods play animation, sound and flash without touching ammo.
 */
using UnityEngine;

public class WeaponObject : MonoBehaviour {
	public enum FireType{
		Revolver,
		Pistol,
		Rifle,
		Shotgun
	}

	public bool usesIK;

	[EasyEditor.Visibility("usesIK", true)]
	public Transform ikPosition;

	public WeaponType weaponType;
	public FireType fireType;

	private Transform handPosition;
	private Transform holsterPosition;

	private MotionController mController;

	private Gun gun;
	private PlayerInventory playerInventory;
	private MecanimHashHandler mecHash;

	[EasyEditor.Visibility("usesIK", true)]
	public float reloadIkTime = 2.5f;
	private bool usingIk = false;


	public void InitializeProxy(PlayerInventory pIven, MotionController _mController,
	                            Transform handPos, Transform _holsterPosition, WeaponType _weaponType, 
	                            int wepIndex, bool _isMine){

		playerInventory = pIven;
		handPosition = handPos;
		mController = _mController;
		holsterPosition = _holsterPosition;
		transform.SetParent (holsterPosition);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		weaponType = _weaponType;
		mecHash = MecanimHashHandler.GetInstance ();
		gun = GetComponent<Gun> ();
		gun.InitializeWeapon (this, _mController.transform, wepIndex, _isMine);
	}

	public void Equip(bool equip, bool hardSet, bool fromArm = false){
		if (equip) {
			// Cancelling a pending Holster stops an earlier unequip from pulling the weapon back
			// after this equip.
			CancelInvoke("Holster");
			mController.setLeftHandHolder(ikPosition);
			if(hardSet){
				unHolster();	
			}else{
				Invoke ("unHolster", 0.36f);
			}
		} else {
			if(gun.isReloading()){
				gun.cancelReload();
			}
			if(fromArm){
				// Pending unHolster and EnableIK calls are cancelled so a recent equip cannot move
				// the weapon back to the hand.
				CancelInvoke("unHolster");
				CancelInvoke("EnableIK");
				
				if(hardSet){
					Holster();	
				}else{
					Invoke("Holster", 0.41f);
				}
			}else{
				CancelInvoke("unHolster");
				CancelInvoke("EnableIK");
				// Without fromArm, the weapon snaps to the holster at once regardless of hardSet.
				transform.SetParent(holsterPosition);
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}

			mController.UseHand_IK (false, true);
		}

		gun.Select (equip);
	}

	public virtual bool Use(){
		return FireWeapon ();
	}

	public void ProxyReload(){
		mController.crossFade (mecHash.Reload (fireType), 0.15f, 4, 0);
	}

	public void ProxyUse(){
		// Pistols pass 5 to crossFade where other types pass 6; FireWeapon uses the same split.
		if (weaponType == WeaponType.Pistol) {
			mController.crossFade (mecHash.Fire (fireType), 0.05f, 5, 0);
		} else {
			mController.crossFade (mecHash.Fire (fireType), 0.05f, 6, 0);
		}

		gun.proxyFire ();
	}
	
	public void Reload(){
		// canReload rejects a reload already running, an empty reserve or a full clip, so nothing
		// below runs then.
		if (!gun.canReload ()) {
			return;
		}


		playerInventory.WeaponReloading ();
		gun.ReloadGun ();
		mController.UseHand_IK (false, true);
		mController.crossFade (mecHash.Reload (fireType), 0.15f, 4, 0);

		if (usesIK) {
			// Hand IK is off during the reload animation and turns back on after reloadIkTime.
			Invoke ("EnableIK", reloadIkTime);
		}
	}

	public void Reloaded(){
		// Called by Gun when its reload coroutine ends; if EnableIK already ran, usingIk is true
		// and IK is left as it is.
		if (!usingIk) {
			mController.UseHand_IK (usesIK, false);
		}
	}

	public void EnableIK(){
		mController.UseHand_IK (true, false);
		usingIk = true;

	}

	public void DisableIK(bool hard = false){
		usingIk = false;
		mController.UseHand_IK (false, hard);
	}

	public void Holster(){
		transform.SetParent (holsterPosition);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	public void unHolster(){
		transform.SetParent (handPosition);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		if (usesIK) {
			// After the move to the hand, IK comes on 0.1 s later, or is switched off at once when
			// the weapon does not use it.
			Invoke("EnableIK", 0.1f);
		}else{
			DisableIK(true);
		}
	}

	public void DisableWeapon(){
		if (gun.isReloading()) {
			gun.cancelReload ();
		}
	}

	public void ResetWeapon(){
		gun.ResetWeapon ();
	}

	private bool FireWeapon(){
		if (gun.Fire ()) {
			if (weaponType == WeaponType.Pistol) {
				mController.crossFade (mecHash.Fire (fireType), 0.05f, 5, 0);
			} else {
				mController.crossFade (mecHash.Fire (fireType), 0.05f, 6, 0);
			}
			
			return true;
		}
		return false;

	}
}
