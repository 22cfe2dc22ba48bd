/*
 * Inspector entry for one weapon: its saved id and unlock state, gun tuning values, in-game and
 * menu prefabs and icon; ToString joins the name and id with " : ".
 */
using UnityEngine;

[System.Serializable]
public class WeaponInfo
{
    public string WeaponName;
    public WeaponType weaponType;
    [Space(1)]
    [Header("Data")]
    public WeaponData wepData;
    [Space(2)]
    public gunData GunData;

    [Space(1)]
    [Header("Prefabs")]
    public GameObject weaponObject;
    [Tooltip("Menu Object")]
    public GameObject weaponGO;

    public Sprite WeaponImage;

    public override string ToString()
    {
        return WeaponName +" : "+ wepData.weaponID;
    }
}
