/*
 * Serializable tuning values for one gun, and a wrapper that pairs them with a weapon id for
 * saving; the field initializers are the values a new gunData starts with.
 */
using UnityEngine;
using System;

#region Save Data
[Serializable]
public class GunSaveData
{
    public string ID;
    public gunData data;
}
#endregion

[Serializable]
public class gunData
{
    public int weaponCost = 2000;

    //Basic
    public int weaponDamage = 10;
    public float fireRate = 0.1f;
    public float range = 80f;

    public int roundsPerClip = 50;
    public int ammoReserve = 200;

    public float kickAmount = 10;

    public float reloadTime = 2.5f;

    [Space(1.5f)]
    [Header("Accuracy")]
    public float accuracy = 1f;

    //SPECIAL WEAPON
    [Space(1.5f)]
    [Header("Shotgun")]
    public int pelletCount = 8;
}
