using UnityEngine;

public class PoolMe : MonoBehaviour {

	public float despawnTime = 3f;

	void OnEnable () 
	{
		// Runs on every activation, including reuse from the pool, so each spawn despawns after
		// despawnTime seconds.
		Invoke("despawnObject", despawnTime);
	}

	//Function to despawn object using pool
	void despawnObject()
	{
		PoolManager.Despawn(gameObject);
	}
}
