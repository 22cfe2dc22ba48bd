/*
 * Pooled projectile that moves by Rigidbody velocity and, each physics step, raycasts ahead to
 * find what it will reach, applying hitbox damage or a surface effect before returning to the
 * pool; it also despawns past its range or after a timer.
 */
using UnityEngine;

public class GunBullet : MonoBehaviour {
	
	public float speed = 300;
	[Header("Destroy")]
	public float despawnTime = 5;
	private Vector3 shootPosition;
	private Vector3 velocity;
	private Rigidbody myRigid;
	private float damageAmount;
	private bool isHit = false;
	
	private TrailRenderer trail;
	private bool isMultiplayer;

	private Vector3 startingPosition;
	private float bulletRange; 


	private void Awake(){
		myRigid = GetComponent<Rigidbody>();
		trail = GetComponent<TrailRenderer>();
		isMultiplayer = GameManager.Instance.isMultiplayer;
	}
	
	public void Start () {
	}
	
	void Update () {
	}
	
	void FixedUpdate(){
		if (!isHit) {
			RaycastHit hit;
			
			// Length is the distance covered this step: speed 300 with a 0.02 s fixed step gives 6
			// units.
			if (Physics.Raycast (transform.position, transform.forward, out hit, 
			                     (speed * transform.forward).magnitude * Time.deltaTime,
			                     ImpactManager.Instance.bulletLayerMask)) {
				isHit = true;
				
				transform.position = hit.point;
				myRigid.velocity = Vector3.zero;
				if (hit.transform.CompareTag ("Hitbox")) {

					Hitbox hitBox = hit.transform.GetComponent<Hitbox>();
					if(hitBox != null)
					{
						// Damage gets the shooter position passed to setupBullet; a true result
						// shows the hitmarker.
						if(hitBox.Damage(shootPosition, damageAmount)){
							GameMenu.GetInstance().crossHair.ShowHitmarker();
						}
					}
				} else {
					Impact(hit);
				}
				CancelInvoke("DestroyBullet");
				DestroyBullet();
				
			}
		}



		Debug.DrawRay (transform.position, transform.forward * 4, Color.green);
		if (!isHit && Vector3.Distance (transform.position, startingPosition) > bulletRange) {
			Debug.Log("Out of range");
			CancelInvoke ("DestroyBullet");
			DestroyBullet ();
		}
		
	}

	/// <summary>
	/// Pooled objects are re-enabled on reuse, so the hit flag and despawn timer are reset here;
	/// hits and range exits cancel the timer before despawning.
	/// </summary>
	void OnEnable(){
		isHit = false;

		Invoke ("DestroyBullet", despawnTime);
	}

	public void setupBullet(float _damageAmount, Vector3 position, float range){
		velocity = speed * transform.forward;
		myRigid.velocity = velocity;
		damageAmount = _damageAmount;
		shootPosition = position;
		bulletRange = range;
		startingPosition = transform.position;


		// Clears trail points left over from the previous use of this pooled bullet.
		trail.Clear ();
	}

	private void OnDisable(){
	}
	
	void Impact(RaycastHit hit)	{
		// play sound/effect on the wall
		Vector3 impactPosition = hit.point + (hit.normal * 0.01f);
		ImpactManager.SpawnBulletHitEffect(impactPosition, hit.normal, hit.collider.material.name, hit.transform, isMultiplayer);
		
	}
	
	void DestroyBullet(){
		PoolManager.Despawn(gameObject);
	}
}
