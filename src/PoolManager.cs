/*
 * Reuses GameObjects by keeping inactive copies in per-name lists. Spawn takes a pooled copy or
 * instantiates a new one, places and activates it, and records its instance ID against the source
 * object's name. Despawn uses that record to return the object to the matching list, parent it
 * under the pool and deactivate it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : Manager<PoolManager> 
{

	Dictionary<string, List<GameObject>> genericObject;
	Dictionary<int, string> activeObject;

	protected override void ManagerAwake()
	{
		genericObject = new Dictionary<string, List<GameObject>>();
		activeObject = new Dictionary<int, string>();
	}

    // Use this for initialization
    void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public static GameObject Spawn(GameObject spawnObject)
	{
		return Spawn(spawnObject, Vector3.zero, Quaternion.identity);
	}

	public static GameObject Spawn(GameObject spawnObject, Vector3 position, Quaternion rotation)
	{
		GameObject returnPool = null;

		// Objects are pooled by the name of the source object passed to Spawn, not by the name of
		// the instance.
		if(Instance.genericObject.ContainsKey(spawnObject.name) && Instance.genericObject[spawnObject.name].Count > 0)
		{
			returnPool = Instance.genericObject[spawnObject.name][0];
			Instance.genericObject[spawnObject.name].RemoveAt(0);
		}
		else
		{
			returnPool = Instantiate(spawnObject);
		}

		returnPool.transform.position = position;
		returnPool.transform.rotation = rotation; 
		returnPool.transform.SetParent(null);
		returnPool.SetActive(true);

		// Dictionary.Add throws if this instance ID is already recorded as active.
		Instance.activeObject.Add(returnPool.GetInstanceID(), spawnObject.name);

		return returnPool;
	}

	public static void Despawn(GameObject spawnObject)
	{
		int spawnIndex = spawnObject.GetInstanceID();
		// The indexer throws KeyNotFoundException for an object that was never returned by Spawn
		// or was already despawned.
		string spawnObjectName = Instance.activeObject[spawnIndex];
		if(Instance.genericObject.ContainsKey(spawnObjectName))
		{
			if (Instance.genericObject [spawnObjectName] == null) 
			{
				Instance.genericObject [spawnObjectName] = new List<GameObject> ();
			}
			Instance.genericObject[spawnObjectName].Add(spawnObject);
		}
		else
		{
			List<GameObject> newList = new List<GameObject>();
			newList.Add(spawnObject);
			Instance.genericObject.Add(spawnObjectName, newList);
		}

		Instance.activeObject.Remove(spawnIndex);
		spawnObject.transform.SetParent(PoolManager.Instance.transform);
		spawnObject.SetActive(false);
	}
}
