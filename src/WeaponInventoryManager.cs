/*
 * Builds one lookup from weapon ID to blueprint from the Rifle and Pistol inspector lists.
 * GetWeaponObject returns null for unknown IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponInventoryManager : Manager<WeaponInventoryManager> 
{
	public List<WeaponGOItem> Rifle;
	public List<WeaponGOItem> Pistol;

	Dictionary<string, WeaponGOItem> allItems;

	protected override void ManagerAwake()
	{
		allItems = new Dictionary<string, WeaponGOItem>();

		for(int x = 0; x < Rifle.Count; x++)
		{
			// Dictionary.Add throws on a duplicate wepID, including one shared between the two
			// lists.
			allItems.Add(Rifle[x].wepID, Rifle[x]);
		}

		for(int x = 0; x < Pistol.Count; x++)
		{
			allItems.Add(Pistol[x].wepID, Pistol[x]);
		}

	}

	//This function is called to retrieve blueprint for Weapon
	public WeaponGOItem GetWeaponObject(string ID)
	{

		if(allItems.ContainsKey(ID))
		{
			return allItems[ID];
		}

		return null;
	}
}
