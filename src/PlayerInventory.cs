/*
 * Manages a character's three weapon slots: slot 0 is the fist, slot 1 the primary and slot 2 the
 * secondary. For each weapon slot, it instantiates a WeaponObject proxy keyed by that slot's item
 * ID. Selecting a slot unequips the previous proxy, equips the new one, sets the animator's weapon
 * index and cross-fades an equip state. On the owning client, input keys and the slide selector
 * drive selection. Remote copies get their weapons through SetWeapon or generateProxy.
 * InventoryEvents relays weapon change, fire and reload notifications to subscribers.
 */
#pragma warning disable 0067
using UnityEngine;
using ControlFreak2;
using System.Collections.Generic;
using CnControls;
using UnityEngine.UI;

public class PlayerInventory : MonoBehaviour {
	/// <summary>
	/// Index into pInventory: 0 is the fist, 1 the primary and 2 the secondary.
	/// </summary>
	public int currIndex;
	public string currID;
	public List<WeaponItem> pInventory;
	public WeaponItem currentItem;
	public InventoryEvents ivenEvents;

	public WeaponObject currentProxy 
	{ 
		get 
		{
			return currentProxyItem;
		}
	}

	[HideInInspector]
	public WeaponObject currentProxyItem;
	bool inventoryOpen, aiming = false, isMine = false, canSwitchWeapon = false;
	CharacterInfo characterInfo;
	Transform currentProxyTransform;
	Dictionary<string, WeaponObject> itemProxy;
	WeaponInventoryManager ivenManager;
	MotionController motionController;
	PlayerController pController;
	float itemUseTime;
	/// <summary>
	/// Animator weapon index: 0 when unarmed, 3 for a non-melee weapon, 4 for melee.
	/// </summary>
	public int armState;
	MecanimHashHandler mecHash;
	PhotonView myPhotonView;

	/// <summary>
	/// Slots must be filled before GenerateProxyObject, because proxies are keyed by slot ID.
	/// SelectItem(0) runs safely here because currIndex is still 0, so no proxy is looked up for
	/// unequipping. Only the owner fills the weapon slots and subscribes to the selector.
	/// </summary>
	public void InitializeInventory(MotionController motion, PlayerController charP)
	{
		ivenManager = WeaponInventoryManager.GetInstance();
		itemProxy = new Dictionary<string, WeaponObject>();
		ivenEvents = new InventoryEvents();

		myPhotonView = GetComponent<PhotonView>();
		characterInfo = charP.myTransform.GetComponent<CharacterInfo>();
		mecHash = MecanimHashHandler.GetInstance();

		isMine = myPhotonView.isMine;
		currentItem = null;
		canSwitchWeapon = true;

		inventoryOpen = false;

		motionController = motion;
		pController = charP;

		//1. Create the Melee item
		AddItem(0, "Fist");

		//Only Instantlite weapon for normal player
		if(myPhotonView.isMine)
		{
			//3. Get the primary from Weapon Manager
		    AddItem(1, WeaponManager.GetInstance().selectedWeapons.primarySelection);

			//4. Get the secondary from Weapon Manager
		    AddItem(2, WeaponManager.GetInstance().selectedWeapons.secondarySelection);

			GenerateProxyObject(true);
			SelectItem(0);

			SlideSelector.Instance.onSelectorChange += OnSelectorChange;
			SlideSelector.Instance.onTap += OnSelectorTap;
		}
	}

	public void SetWeapon(string pWep, string sWep)
	{
		//3. Get the primary from Weapon Manager
		AddItem(1, pWep);

		//4. Get the secondary from Weapon Manager
		AddItem(2, sWep);

		// FindIndex turns weapon IDs into list indices. An ID that is not found gives -1, which
		// GenerateProxyObject replaces with WeaponManager's selected index.
		GenerateProxyObject(false, WeaponManager.GetInstance().primaryWeapons.FindIndex(w => w.wepData.weaponID == pWep),
			WeaponManager.GetInstance().secondaryWeapons.FindIndex(w => w.wepData.weaponID == sWep));
	}

	public void Update () 
	{
		if(pController == null || !isMine) return;

	 	// Weapons switch only while grounded. Alpha1 steps backward and Alpha2 steps forward.
	 	if (!pController.characterController.isGrounded) return;

		if(CF2Input.GetKeyDown(KeyCode.Alpha1))
		{
			OnSelectorChange(false);
		}

		if(CF2Input.GetKeyDown(KeyCode.Alpha2))
		{
			OnSelectorChange(true);
		}
	}

	/// <summary>
	/// Steps one slot in the given direction, wrapping at the ends and skipping slots without an
	/// item. With three full slots and currIndex 2, next gives 3, which wraps to 0.
	/// </summary>
	public int NextItem(bool next)
	{
		int val = currIndex;
		if(next)
		{
			val++;
		}
		else
		{
			val--;
		}

		val = ClampLoop(val, 0, pInventory.Count - 1);

		while(!pInventory[val].hasItem)
		{
			if(next)
			{
				val++;
			}
			else
			{
				val--;
			}
			val = ClampLoop(val, 0, pInventory.Count - 1);
		}

		return val;
	}

	public void AddItem(int pos, string itemID)
	{
		pInventory[pos].SetItem(itemID);
	}

	void OnSelectorChange(bool next)
	{
		if(!canSwitchWeapon) return;

		int toItem = NextItem(next);

		// Listeners get the target index before the switch is applied.
		ivenEvents.RaiseEvent(InventoryEvents.lvenEvents.WeaponChangeEvent, toItem);
		SelectItem(toItem);
	}

	void OnSelectorTap() 
	{
		if(currentProxy != null) 
		{
			currentProxy.Reload();
		}
	}

	public void ProxySelect(int index)
	{
		SelectItem(index);
	}

	/// <summary>
	/// hardSet is passed through to Equip. On a switch to the fist, it also picks the instant
	/// Unarmed state over the UnEquip animation.
	/// </summary>
	void SelectItem(int index, bool hardSet = false)
	{
		int previousIndex = currIndex;
		bool wasUnarmed = armState == 0;

		if(isMine)
			SlideSelector.GetInstance().SetSelectorIndex(index);

		//UnEquip the previous item if it is not the fist
		if(previousIndex != 0) itemProxy[pInventory[previousIndex].ID].Equip(false, hardSet, (index == 0 ? true: false));

		// Only slots above 0 have proxies; the fist has none in itemProxy.
		if(index > 0)
		{
			itemProxy[pInventory[index].ID].Equip(true, hardSet);
			armState = (itemProxy[pInventory[index].ID].weaponType == WeaponType.Melee ? 4 : 3);
			currentProxyItem = itemProxy[pInventory[index].ID];
			characterInfo.SetGunPoint(aiming, (currentProxyItem.weaponType == WeaponType.Rifle));
		}
		else
		{
			armState = 0;
			currentProxyItem = null;
			motionController.UseHand_IK(false, true);
			if(isMine) 
				SlideSelector.GetInstance().ShowAmmoCount(false);
		}

		currentItem = pInventory[index];
		currIndex = index;
		currID = currentItem.ID;
		motionController.SetAttribute(MotionController.MecanimAttribute.WeaponIndex, armState);
		
		// Going from unarmed to unarmed plays no animation, as on the first SelectItem(0) during
		// initialization.
		if(wasUnarmed && armState == 0) return;

		if(armState == 0)
		{
			if(hardSet)
				motionController.crossFade(mecHash.getEquipState(MecanimHashHandler.EquipState.Unarmed), 0.2f, 4);
			else
				motionController.crossFade(mecHash.getEquipState(MecanimHashHandler.EquipState.UnEquip), 0.2f, 4);
		}
		else
		{
			motionController.crossFade(mecHash.getEquipState(MecanimHashHandler.EquipState.Equip), 0.1f, 4);
		}
	}

	/// <summary>
	/// Destroys any existing proxies, then builds one for the primary (x = 0, slot 1) and one for
	/// the secondary (x = 1, slot 2). A negative index falls back to WeaponManager's current
	/// selection. Melee weapons hang on the back holster and all other weapons on the leg holster.
	/// </summary>
	void GenerateProxyObject(bool _isMine = true, int pWep = -1, int sWep = -1)
	{
		//Destroy the proxy first
		foreach (KeyValuePair<string, WeaponObject> kvp in itemProxy)
		{
			Destroy(kvp.Value.gameObject);
		}
		itemProxy.Clear();
		int[] selectedIndex = new int[2];
		selectedIndex[0] = pWep < 0 ? WeaponManager.GetInstance().selectedIndex.primarySelection : pWep;
		selectedIndex[1] = sWep < 0 ? WeaponManager.GetInstance().selectedIndex.secondarySelection : sWep;

		for(int x = 0; x < 2 ; x++)
		{
			WeaponItem wep = pInventory[x+1];
			WeaponType currWepType = WeaponType.Unarmed;
			
			currWepType = (x == 0 ? WeaponManager.GetInstance().primaryWeapons[selectedIndex[x]].weaponType: 
				WeaponManager.GetInstance().secondaryWeapons[selectedIndex[x]].weaponType);

			//Get the weapon GO
			GameObject weaponGameObject = WeaponManager.GetInstance().GetWeapon(selectedIndex[x], (x == 0));

			WeaponObject newWep = Instantiate(weaponGameObject).GetComponent<WeaponObject>();

			Transform parentTransform = (currWepType == WeaponType.Melee) ? characterInfo.backHolster : characterInfo.legHolster;

			newWep.InitializeProxy(this, motionController, characterInfo.hand, parentTransform, currWepType, selectedIndex[x],isMine);

			//Add to the dictionary
			itemProxy.Add(wep.ID, newWep);
		}

		// Only the owning client updates the selector images.
		if(_isMine)
			SlideSelector.GetInstance().InitializeSelectorImage(selectedIndex[0], selectedIndex[1]);
	}

	/// <summary>
	/// Wraps by exactly one step: (-1, 0, 2) gives 2 and (3, 0, 2) gives 0, while (5, 0, 2) also
	/// gives 0 rather than a modular result.
	/// </summary>
	public int ClampLoop(int currVal, int min, int max)
	{
		if(currVal < min)
		{
			return max;
		}
		else if(currVal > max)
		{
			return min;
		}
		else{
			return currVal;
		}
	}

	public void WeaponReloading()
	{
		ivenEvents.RaiseEvent(InventoryEvents.lvenEvents.WeaponReloadEvent, 0);
	}

	public void ProxyReload()
	{
		if(currentProxyItem)
			currentProxyItem.ProxyReload();
	}

	public void ProxyUse()
	{
		if(currentProxyItem)
			currentProxyItem.ProxyUse();
	}

	public void UseItem()
	{
		if(currentProxyItem)
		{
			if(currentProxyItem.Use())
			{
				ivenEvents.RaiseEvent(InventoryEvents.lvenEvents.FireWeaponEvent, 0);
			}
		}
	}

	public WeaponType GetItemType()
	{
		return ivenManager.GetWeaponObject(currentItem.ID).weaponType;
	}

	//Generate Proxy through accessing layer wep slots
	public void generateProxy(int pWep, int sWep, int currWep)
	{
		AddItem(1, WeaponManager.GetInstance().GetWeaponID(pWep, true));
		AddItem(2, WeaponManager.GetInstance().GetWeaponID(sWep, false));

		GenerateProxyObject(false, pWep, sWep);
		SelectItem(currWep);
	}

	//Called when Player dies
	//@param isDead when true, the character is dead and shoulnt be allow to use any weapon object
	public void DisableInven(bool isDead)
	{
		// On death, the character plays the unequip animation, switching is blocked and every
		// proxy is disabled. On revive, proxies are reset and slot 0 is hard-set.
		if(isDead)
		{
			motionController.crossFade(mecHash.getEquipState(MecanimHashHandler.EquipState.UnEquip), 0.2f, 4);
			canSwitchWeapon = false;
			foreach (KeyValuePair<string, WeaponObject> kvp in itemProxy)
			{
				kvp.Value.DisableWeapon();
			}
		}
		else
		{
			//Reset
			ivenEvents.RaiseEvent(InventoryEvents.lvenEvents.WeaponChangeEvent, 0);

			foreach (KeyValuePair<string, WeaponObject> kvp in itemProxy)
			{
				kvp.Value.ResetWeapon();
			}

			//Select the first item to hard set the weapon
			SelectItem(0, true);

			canSwitchWeapon = true;
		}
	}

	public void AimWeapon(bool aim)
	{
		aiming = aim;

		if(currentProxyItem)
			characterInfo.SetGunPoint(aiming, (currentProxyItem.weaponType == WeaponType.Rifle));
	}

	public bool isRifle()
	{
		// The index check comes first so that currentProxyItem, which is null for the fist, is
		// never dereferenced.
		return (currIndex > 0 && currentProxyItem.weaponType == WeaponType.Rifle);
	}

	public WeaponType weaponType()
	{
		return currIndex < 1 ? 
				WeaponType.Unarmed : 
				currentProxyItem.weaponType;
	}

	/// <summary>
	/// RaiseEvent maps each enum value to one event and fires it only when that event has
	/// subscribers.
	/// </summary>
	public class InventoryEvents
	{
		public delegate void voidEvent(int index);

		public event voidEvent weaponChangeEvent;
		public event voidEvent weaponFireEvent;
		public event voidEvent weaponReloadEvent;

		public enum lvenEvents
		{
			WeaponChangeEvent,
			WeaponReloadEvent,	
			FireWeaponEvent
		}

		public void RaiseEvent(lvenEvents eventType, int val)
		{
			switch(eventType)
			{
				case lvenEvents.WeaponChangeEvent:
					if(weaponChangeEvent != null)
					{
						weaponChangeEvent(val);
					}
				break;
				case lvenEvents.FireWeaponEvent:
					if(weaponFireEvent != null)
					{
						weaponFireEvent(val);
					}
				break;
				case lvenEvents.WeaponReloadEvent:
					if(weaponReloadEvent != null)
					{
						weaponReloadEvent(val);
					}
				break;
			}
		}
	}
}
