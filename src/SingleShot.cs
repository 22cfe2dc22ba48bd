/*
 * Gun variant whose Fire fires pelletCount rays in one trigger pull, gated by fire rate, reload
 * state and ammo, and asks WeaponObject to reload when a pull finds the clip empty.
 */
using UnityEngine;

public class SingleShot : Gun {

	public override bool Fire(){
		return PumpShot ();
	}

	private void FireBullet(){
		FireOneShot();
		PlayFireSound ();
		showMuzzleFlash ();
	}
	
	private bool PumpShot(){
		if(nextFireTime < Time.time && !_isReloading && roundsLeft > 0)	{
			int loopCount = 0;
			// The loopCount == 0 test makes at least one round fire even if pelletCount is zero or
			// less.
			while ( loopCount < gunData.pelletCount || loopCount == 0) {
				loopCount ++;
				FireOneShot ();
			}

			PlayFireSound();
			showMuzzleFlash();
			      	
			nextFireTime = Time.time + gunData.fireRate;
			
			return true;		
		}
		else
		{
			if(roundsLeft <= 0)
			{
				if(ammoReserve > 0){
					if(!_isReloading){
						weaponObject.Reload();
					}
				}	
			}
			return false;
		}
		
	}
	
	private bool Single_Shot(){
		if(nextFireTime < Time.time && !_isReloading && roundsLeft > 0)	{
			FireBullet();

			nextFireTime = Time.time + gunData.fireRate;
	
			return true;		
		}
		else
		{
			if(roundsLeft <= 0)
			{
				if(ammoReserve > 0){
					if(!_isReloading){
						weaponObject.Reload();
					}
				}	
			}
			return false;
		}
	}
}
