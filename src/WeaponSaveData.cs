/*
 * Serializable shapes for weapon persistence: each weapon's id and unlock flag, the UserWeaponData
 * JSON with selections by id, gun stats paired with ids as delivered in GAMEDATA, and a selection
 * held by list index instead of id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class WeaponData
{
    //Identifying ID
    public string weaponID;
    public bool unlocked;

    /// <summary>
    /// Sets the flag to the given value, so Unlock(false) locks the weapon again.
    /// </summary>
    public void Unlock(bool val) { unlocked = val; }
}

[Serializable]
public class WeaponSaveData
{
    public WeaponSelection selectedWeapons;
    public List<WeaponData> allWeaponData;
}

[Serializable]
public class WeaponGunData
{
    //Identifying ID
    public string weaponID;
    public gunData GunData;
}

[Serializable]
public class WeaponSelection
{
    public string primarySelection;
    public string secondarySelection;
}
[Serializable]
public class WeaponIndexSelection
{
    public int primarySelection;
    public int secondarySelection;
}
