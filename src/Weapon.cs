/*
 * Holds position and rotation offsets and a hand type for a weapon.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public Vector3 positionOffset;
	public Vector3 rotationOffset;

	public int handType=0;

	public void Fire(){
	}

	public void Reload(){
	}

	public void Equip(bool eqiup){
	}

	public void Holster(bool hide){
	}
}
