/*
 * JSON shape saved under UserCharacterData: each character's id and unlock flag plus the selected
 * id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class CharacterSaveData
{
    public List<CharacterData> allCharacters;
    public string selectedCharacter;
}
