/*
 * Keeps the weapon catalogue as a primary list and a secondary list, and tracks which entries are
 * unlocked and which are selected. ManagerAwake indexes every entry by weapon ID so that ID
 * lookups, save loading and gun-data loading can find it. The list methods instead take an index
 * into the list picked by a primary/secondary flag. Selecting, buying and ad-rewarded unlocking
 * change the unlock flags or the selection and ask UserManager to persist WEPDATA. getSaveData,
 * getNewData and LoadSaveData move that state to and from JSON. ID-based calls need the
 * dictionary, so they only work after ManagerAwake.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Advertisements;

public class WeaponManager : Manager<WeaponManager> {

    public List<WeaponInfo> primaryWeapons;
    public List<WeaponInfo> secondaryWeapons;

    [Header("Weapon Selection"), Space(3f)]
    public WeaponSelection defaultWeapons;
    /// <summary>
    /// Current picks are stored as weapon IDs, and selectedIndex holds the same picks as list
    /// positions. SelectWeapon and the load methods update both together.
    /// </summary>
    public WeaponSelection selectedWeapons;
    public WeaponIndexSelection selectedIndex;
    /// <summary>
    /// Built once in ManagerAwake from both lists. A weapon ID repeated within or across the lists
    /// makes Dictionary.Add throw, so IDs must be unique.
    /// </summary>
    private Dictionary<string, WeaponInfo> _allWeapon;

    protected override void ManagerAwake()
    {
        _allWeapon = new Dictionary<string, WeaponInfo>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            _allWeapon.Add(primaryWeapons[i].wepData.weaponID, primaryWeapons[i]);
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            _allWeapon.Add(secondaryWeapons[i].wepData.weaponID, secondaryWeapons[i]);
        }
    }

    public WeaponInfo getWeaponInfo(string _id)
    {
        // An unknown ID logs an error and returns null instead of throwing.
        if (_allWeapon.ContainsKey(_id))
        {
            return _allWeapon[_id];
        }
        else
        {
            Debug.LogError("ID does not exist");
            return null;
        }
    }

    public void UnlockWeapon(string _id)
    {
        WeaponInfo wepInfo = getWeaponInfo(_id);
        wepInfo.wepData.unlocked = true;
    }
    
    public bool isSelected(string _id, bool primaryWeapon)
    {
        // Compares only against the ID stored for the requested slot, so an ID from the other list
        // gives false.
        return primaryWeapon ? _id == selectedWeapons.primarySelection : _id == selectedWeapons.secondarySelection;
    }

    public bool SelectWeapon(int index, bool primaryWeapon)
    {
        if (primaryWeapon)
        {
            // A locked weapon leaves both the ID and index selection unchanged and nothing is
            // saved.
            if (!primaryWeapons[index].wepData.unlocked)
                return false;
            selectedWeapons.primarySelection = primaryWeapons[index].wepData.weaponID;
            selectedIndex.primarySelection = index;
        }
        else
        {
            if (!secondaryWeapons[index].wepData.unlocked)
                return false;
            selectedWeapons.secondarySelection = secondaryWeapons[index].wepData.weaponID;
            selectedIndex.secondarySelection = index;
        }
        // Saves only after a successful change. The index must be valid for the chosen list, or
        // the List indexer throws.
        UserManager.GetInstance().SaveData(SaveType.WEPDATA);
        return true;
    }

    public bool BuyWeapon(int index, bool primaryWeapon)
    {
        // Cost, unlock state and data are all read from the same list entry before any check. The
        // cost is only spent if the weapon is still locked.
        int cost = primaryWeapon ? primaryWeapons[index].GunData.weaponCost : secondaryWeapons[index].GunData.weaponCost;
        bool isUnlocked = primaryWeapon ? primaryWeapons[index].wepData.unlocked : secondaryWeapons[index].wepData.unlocked;
        WeaponData wepToCheck = primaryWeapon ? primaryWeapons[index].wepData : secondaryWeapons[index].wepData;
        if (isUnlocked)
        {
            return false;
        }
        // Affordability is checked before anything changes. When it passes, the weapon is
        // unlocked, the cost is removed from the "CO" balance and the weapon state is saved, in
        // that order.
        if (UserManager.GetInstance().canBuyWithCoin(cost))
        {
            wepToCheck.unlocked = true;
            UserManager.GetInstance().removeVirtualCurrency("CO", cost);
            UserManager.GetInstance().SaveData(SaveType.WEPDATA);
            return true;
        }
        else return false;
    }

    public GameObject GetWeapon(int index, bool primaryWeapon)
    {
        if (primaryWeapon)
        {
            return primaryWeapons[index].weaponObject;
        }
        else return secondaryWeapons[index].weaponObject;
    }

    public string GetWeaponID(int index, bool primaryWep)
    {
        if (primaryWep)
        {
            return primaryWeapons[index].wepData.weaponID;
        }
        else return secondaryWeapons[index].wepData.weaponID;
    }

    public void LoadGuest()
    {
        // Dictionary indexer: both default IDs must exist in the catalogue, or this throws
        // KeyNotFoundException.
        _allWeapon[defaultWeapons.primarySelection].wepData.unlocked = true;
        _allWeapon[defaultWeapons.secondarySelection].wepData.unlocked = true;
        // Linear search for each default's position. If no entry matches, the previous index is
        // kept.
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            if (primaryWeapons[i].wepData.weaponID == defaultWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            if (secondaryWeapons[i].wepData.weaponID == defaultWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
            }
        }
        // The selection is reset to the default IDs, matching the indices found above.
        selectedWeapons = new WeaponSelection { primarySelection = defaultWeapons.primarySelection, secondarySelection = defaultWeapons.secondarySelection };
    }

    [EasyEditor.Inspector]
    private void GenerateValues()
    {
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            // Overwrites any existing type: every primary entry becomes Rifle and every secondary
            // entry becomes Pistol.
            primaryWeapons[i].weaponType = WeaponType.Rifle;
        }
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            secondaryWeapons[i].weaponType = WeaponType.Pistol;
        }
    }

    /// <summary>
    /// Remember which weapon the pending rewarded ad is for. The ad result arrives later through
    /// HandleShowResult, which reads these two fields.
    /// </summary>
    private int adUnlockIndex;
    private bool ad_primary;
    /// <summary>
    /// Returns true when the ad was started, not when the weapon is unlocked. An already unlocked
    /// weapon, or an ad placement that isn't ready, returns false with no change.
    /// </summary>
    public bool Beta_Unlock(int index, bool primaryWeapon)
    {
        bool isUnlocked = primaryWeapon ? primaryWeapons[index].wepData.unlocked : secondaryWeapons[index].wepData.unlocked;
        if (isUnlocked)
            return false;
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("Here");
            // Stored before Show so that the callback can find the weapon this request was for.
            adUnlockIndex = index;
            ad_primary = primaryWeapon;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            return true;
        }
        else
        {
            Debug.Log("Nope");
            return false;
        }
        
    }

    private void HandleShowResult(ShowResult result)
    {
        // The weapon is resolved from the stored fields. Only a Finished result unlocks and saves;
        // Skipped or Failed just log.
        WeaponData wepToChange = ad_primary ? primaryWeapons[adUnlockIndex].wepData : secondaryWeapons[adUnlockIndex].wepData;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                wepToChange.unlocked = true;
                UserManager.GetInstance().SaveData(SaveType.WEPDATA);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Builds first-run save data. It forces both defaults unlocked, resets selection and indices
    /// to the defaults, then serialises every weapon's data, primaries first, together with that
    /// selection.
    /// </summary>
    public string getNewData()
    {
        List<WeaponData> weaponData = new List<WeaponData>();
        _allWeapon[defaultWeapons.primarySelection].wepData.unlocked = true;
        _allWeapon[defaultWeapons.secondarySelection].wepData.unlocked = true;
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            weaponData.Add(primaryWeapons[i].wepData);
            if (primaryWeapons[i].wepData.weaponID == defaultWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            weaponData.Add(secondaryWeapons[i].wepData);
            if (secondaryWeapons[i].wepData.weaponID == defaultWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
            }
        }
        selectedWeapons = new WeaponSelection { primarySelection = defaultWeapons.primarySelection, secondarySelection = defaultWeapons.secondarySelection };

        WeaponSaveData savedWeaponData = new WeaponSaveData
        {
            allWeaponData = weaponData,
            selectedWeapons = selectedWeapons
        };

        return JsonUtility.ToJson(savedWeaponData);
    }

    public void LoadSaveData(WeaponSaveData weaponSaveData)
    {
        // The selection is taken as saved, even if its IDs are not in the catalogue.
        selectedWeapons = weaponSaveData.selectedWeapons;

        for (int i = 0; i < weaponSaveData.allWeaponData.Count; i++)
        {
            // Saved entries are matched by ID, not by position, so reordered lists still load.
            // Unknown IDs are skipped with a warning, and catalogue weapons missing from the save
            // keep their current data.
            if (_allWeapon.ContainsKey(weaponSaveData.allWeaponData[i].weaponID))
            {
                _allWeapon[weaponSaveData.allWeaponData[i].weaponID].wepData = weaponSaveData.allWeaponData[i];
            }
            else
            {
                Debug.LogWarning("ID does not exist, ID: " + weaponSaveData.allWeaponData[i].weaponID);
            }
            
        }
        
        // Index lookups run after the data replacement and use the loaded selection. An ID with no
        // match leaves the old index in place.
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            if (primaryWeapons[i].wepData.weaponID == selectedWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            if (secondaryWeapons[i].wepData.weaponID == selectedWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
                Debug.Log(secondaryWeapons[i].wepData.weaponID + " : " + i);
            }
        }
    }

    /// <summary>
    /// Replaces the gun stats, including weaponCost, for each known ID. Unknown IDs are warned
    /// about and skipped.
    /// </summary>
    public void LoadGunData(List<WeaponGunData> gunData)
    {
        for (int i = 0; i < gunData.Count; i++)
        {
            if (_allWeapon.ContainsKey(gunData[i].weaponID))
            {
                _allWeapon[gunData[i].weaponID].GunData = gunData[i].GunData;
            }
            else
            {
                Debug.LogWarning("ID does not exist, ID: " + gunData[i].weaponID);
            }

        }
    }

    /// <summary>
    /// Serialises the current unlock state and selection without changing them, in the same layout
    /// as getNewData, so LoadSaveData can read either.
    /// </summary>
    public string getSaveData()
    {
        List<WeaponData> weaponData = new List<WeaponData>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            weaponData.Add(primaryWeapons[i].wepData);
        }
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            weaponData.Add(secondaryWeapons[i].wepData);
        }

        WeaponSaveData savedWeaponData = new WeaponSaveData
        {
            allWeaponData = weaponData,
            selectedWeapons = selectedWeapons
        };

        return JsonUtility.ToJson(savedWeaponData);
    }

    //Clears data of weapons (Unlocked back to false)
    public void ClearData()
    {
        // Only the unlock flags are reset; selections and indices are left as they are.
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            primaryWeapons[i].wepData.unlocked = false;
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            secondaryWeapons[i].wepData.unlocked = false;
        }
    }

    [EasyEditor.Inspector]
    private void GenerateData()
    {
        // Builds a snapshot of every weapon's ID and gun stats, split by list. It stamps a version
        // string and logs the result as JSON rather than saving it.
        GameData gameData = new GameData();
        List<WeaponGunData> primaryData = new List<WeaponGunData>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            WeaponGunData wepToAdd = new WeaponGunData();
            wepToAdd.weaponID = primaryWeapons[i].wepData.weaponID;
            wepToAdd.GunData = primaryWeapons[i].GunData;
            primaryData.Add(wepToAdd);
        }
        List<WeaponGunData> secondaryData = new List<WeaponGunData>();
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            WeaponGunData wepToAdd = new WeaponGunData();
            wepToAdd.weaponID = secondaryWeapons[i].wepData.weaponID;
            wepToAdd.GunData = secondaryWeapons[i].GunData;
            secondaryData.Add(wepToAdd);
        }
        gameData.version = "0.01";
        gameData.primaryWeapons = primaryData;
        gameData.secondaryWeapons = secondaryData;

        Debug.Log(JsonUtility.ToJson(gameData));
    }
}
