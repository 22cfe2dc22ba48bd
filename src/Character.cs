/*
 * Data types for a playable character: the saved id and unlock flag, plus model and material
 * indices and the prefab and material sets used to show it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class Character  {
    /// <summary>
    /// CharacterManager.LoadData replaces this object with the loaded instance.
    /// </summary>
    public CharacterData data;

    public int modelIndex;
    public int matIndex;

    /// <summary>
    /// Returns the id alone.
    /// </summary>
    public override string ToString()
    {
        return data.characterID;
    }
}

[Serializable]
public class CharacterData
{
    //Identifying ID
    public string characterID;
    /// <summary>
    /// Only the id and this flag go into the user's saved data.
    /// </summary>
    public bool unlocked = false;
}

[Serializable]
public class CharacterObject
{
    public GameObject playerGO;
    /// <summary>
    /// Each entry pairs a body material with a beard material.
    /// </summary>
    public List<CharacterMat> materials;

    [Serializable]
    public class CharacterMat
    {
        public Material bodyMat;
        public Material beardMat;
    }
}
