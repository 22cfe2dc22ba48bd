/*
 * Spawns bullet impact effects chosen by the physic material that was hit. On awake, each
 * inspector entry is indexed twice: by an instanced material name for local lookups, and by its
 * list position for network lookups. The inspector list is then dropped. SpawnBulletHitEffect
 * spawns a random decal, hit effect and sound through the pool. When asked to replicate, it also
 * sends an RPC carrying only the integer ID, and NetSpawnBulletHitEffect rebuilds the effect from
 * that ID on the other peers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpactManager : Manager<ImpactManager> 
{
	[System.Serializable]
	public struct ImpactInfo
	{
		[SerializeField]
		public string name;
		[SerializeField]
		public PhysicMaterial Material;
		[SerializeField]
		public GameObject[] decals;
		[SerializeField]
		public GameObject[] hitEffects;
		[SerializeField]
		public AudioClip[] sound;

		/// <summary>
		/// netID is the entry's position in the original inspector list, assigned in ManagerAwake;
		/// peers exchange this int instead of the material name.
		/// </summary>
		[HideInInspector]
		public int netID;
		[HideInInspector]
		public string netName;

		public override string ToString()
		{
			return name;
		}

		public void setID(int _id)
		{
			netID = _id;
		}

		public void setName(string newName)
		{
			netName = newName;
		}
	}

	Dictionary<string, ImpactInfo> impactObjects;
	Dictionary<int, ImpactInfo> netImpactObjects;
	PhotonView myView;

	public List<ImpactInfo> bulletImpactInfo;
	public LayerMask bulletLayerMask;

	protected override void ManagerAwake()
	{
		impactObjects = new Dictionary<string, ImpactInfo>();
		netImpactObjects = new Dictionary<int, ImpactInfo>();

		myView = GetComponent<PhotonView>();

		for(int x = 0; x < bulletImpactInfo.Count; x++)
		{
			// The key is the material name plus " (Instance)", so the pMat strings passed to
			// SpawnBulletHitEffect must carry that suffix. For example, a material named Metal is
			// found only as "Metal (Instance)".
			string objKey = bulletImpactInfo[x].Material.name + " (Instance)";
			ImpactInfo info = bulletImpactInfo[x];
			info.setID(x);
			info.setName(objKey);
			// Dictionary.Add throws on a duplicate key, so two entries whose materials share a
			// name stop the indexing at the second one.
			impactObjects.Add(objKey, info);
			netImpactObjects.Add(x, info);
		}

		// After this point only the two dictionaries are used; the inspector list no longer
		// exists.
		bulletImpactInfo.Clear();
		bulletImpactInfo = null;
	}

	/// <summary>
	/// Runs on peers that receive the replicate RPC. The spawn needs both decals and hit effects to
	/// be non-empty; sound is optional.
	/// </summary>
	[PunRPC]
	public void NetSpawnBulletHitEffect(Vector3 position, Vector3 normal, int matID)
	{
		if (netImpactObjects.ContainsKey(matID))
		{
			if(netImpactObjects[matID].decals.Length > 0)
			{
				if (netImpactObjects[matID].hitEffects.Length > 0)
				{
					int decalRand = Random.Range(0, netImpactObjects[matID].decals.Length);
					int hitRand = Random.Range(0, netImpactObjects[matID].hitEffects.Length);
					// Random.Range(0, 0) returns 0, so this is harmless when there are no sounds;
					// the index is used only when sound is non-empty.
					int soundRand = Random.Range(0, netImpactObjects[matID].sound.Length);

					
					// The hit effect's forward axis is turned to match the surface normal, and the
					// decal looks into the surface along the negated normal.
					Quaternion normalRotation = Quaternion.FromToRotation(Vector3.forward, normal);
					Quaternion decalRotate = Quaternion.LookRotation(-normal);
					Transform newDecal = PoolManager.Spawn(netImpactObjects[matID].decals[decalRand], position, decalRotate).transform;
					Transform newHit = PoolManager.Spawn(netImpactObjects[matID].hitEffects[hitRand], position, normalRotation).transform;
					AudioSource hitSound = newHit.GetComponent<AudioSource>();
					if (netImpactObjects[matID].sound.Length > 0)
					{
						hitSound.clip = netImpactObjects[matID].sound[soundRand];
						SoundManager.PlaySound(hitSound);
					}
				}
			}
		}
		else
		{
			Debug.LogError("No Mat ID for " + matID);	
		}
	}

	/*Static Functions*/
	public static void SpawnBulletHitEffect(Vector3 position, Vector3 normal, string pMat, Transform hitTransform, bool replicate = false)
	{
		if(ImpactManager.Instance.impactObjects.ContainsKey(pMat))
		{
			// The RPC goes to others only, and the local spawn below still runs, so the shooter
			// also sees the effect. Each peer draws its own random variant, so the chosen decal
			// and sound can differ between machines.
			if (replicate)
			{
				ImpactManager.Instance.myView.RPC("NetSpawnBulletHitEffect", PhotonTargets.Others, position, normal,
					ImpactManager.Instance.impactObjects[pMat].netID);
			}

			if(ImpactManager.Instance.impactObjects[pMat].decals.Length > 0)
			{
				if (ImpactManager.Instance.impactObjects[pMat].hitEffects.Length > 0)
				{
					int decalRand = Random.Range(0, ImpactManager.Instance.impactObjects[pMat].decals.Length);
					int hitRand = Random.Range(0, ImpactManager.Instance.impactObjects[pMat].hitEffects.Length);
					int soundRand = Random.Range(0, ImpactManager.Instance.impactObjects[pMat].sound.Length);
					
					Quaternion normalRotation = Quaternion.FromToRotation(Vector3.forward, normal);
					Quaternion decalRotate = Quaternion.LookRotation(-normal);
					Transform newDecal = PoolManager.Spawn(ImpactManager.Instance.impactObjects[pMat].decals[decalRand], position, decalRotate).transform;
					Transform newHit = PoolManager.Spawn(ImpactManager.Instance.impactObjects[pMat].hitEffects[hitRand], position, normalRotation).transform;
					AudioSource hitSound = newHit.GetComponent<AudioSource>();
					if (ImpactManager.Instance.impactObjects[pMat].sound.Length > 0)
					{
						hitSound.clip = ImpactManager.Instance.impactObjects[pMat].sound[soundRand];
						SoundManager.PlaySound(hitSound);
					}
				}
			}
		}
		else
		{
			Debug.LogError("No Physic Mat for " + pMat);
		}
	}
}
