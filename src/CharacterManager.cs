/*
 * Keeps the character catalog set in the inspector, indexes it by id, and tracks which characters
 * are unlocked and which is selected. Selecting, buying with coins or unlocking through a rewarded
 * ad change the shared CharacterData objects and then ask UserManager to save CHARDATA.
 * getSaveData and LoadData turn that state into and out of CharacterSaveData JSON, while
 * getNewData and LoadGuest first unlock and select a random character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class CharacterManager : Manager<CharacterManager> {

    [Space(2)]
    public List<Character> allCharacters;

    [Space(3)]
    [Header("Models")]
    public List<CharacterObject> characterObject;

    /// <summary>
    /// Holds the same Character objects as allCharacters, so a change made through either is seen
    /// by both.
    /// </summary>
    Dictionary<string, Character> _allCharacters;

    public int characterCost = 1000;
    /// <summary>
    /// Holds the selected id; selectedIndex is kept in step with it by SelectCharacter, LoadData
    /// and UnlockRandomCharacter.
    /// </summary>
    public string selectedCharacter = "";
    public int selectedIndex = -1;

    protected override void ManagerAwake()
    {
        _allCharacters = new Dictionary<string, Character>();
        for (int i = 0; i < allCharacters.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so every characterID in the catalog must be
            // unique.
            _allCharacters.Add(allCharacters[i].data.characterID, allCharacters[i]);
        }
    }

    /// <summary>
    /// Carries the chosen index from Beta_Unlock to HandleShowResult; only one ad unlock can be
    /// pending at a time.
    /// </summary>
    int beta_Index = -1;

    public bool isSelected(string _id)
    {
        if (_allCharacters.ContainsKey(_id))
        {
            return (_allCharacters[_id].data.characterID == selectedCharacter);
        }
        return false;
    }

    public bool isUnlocked(string _id)
    {
        if (_allCharacters.ContainsKey(_id))
        {
           return _allCharacters[_id].data.unlocked;
        }
        return false;
    }

    /// <summary>
    /// The index must lie within allCharacters; a locked character returns false and leaves the
    /// selection unchanged.
    /// </summary>
    public bool SelectCharacter(int index)
    {
        if (!allCharacters[index].data.unlocked)
        {
            return false;
        }

        selectedCharacter = allCharacters[index].data.characterID;
        selectedIndex = index;

        UserManager.GetInstance().SaveData(SaveType.CHARDATA);
        return true;
    }

    public bool BuyCharacter(int index)
    {
        if (allCharacters[index].data.unlocked)
        {
            return false;
        }
        // The check uses the local balance; Coin itself changes only when the subtraction callback
        // reports the server's new balance.
        if (UserManager.GetInstance().canBuyWithCoin(characterCost))
        {
            allCharacters[index].data.unlocked = true;
            UserManager.GetInstance().removeVirtualCurrency(VirtualCurrency.Coin, characterCost);
            UserManager.GetInstance().SaveData(SaveType.CHARDATA);
            return true;
        }
        return false;
    }

    public int getSelectedIndex()
    {
        return selectedIndex;
    }

    /// <summary>
    /// A null save leaves the current state untouched.
    /// </summary>
    public void LoadData(CharacterSaveData charData)
    {
        if (charData == null)
            return;

        List<CharacterData> data = charData.allCharacters;
        selectedCharacter = charData.selectedCharacter;

        for (int i = 0; i < data.Count; i++)
        {
            //Prevent 'Missing from dictionary' {or {because your game got updated and ids we're changed}
            if (_allCharacters.ContainsKey(data[i].characterID))
            {
                _allCharacters[data[i].characterID].data = data[i];

                //Select the selected character
                if (_allCharacters[data[i].characterID].data.characterID == selectedCharacter)
                {
                    // Found by list position; if the saved selected id is absent from the catalog,
                    // selectedIndex keeps its previous value, such as -1 on a first load.
                    selectedIndex = allCharacters.IndexOf(_allCharacters[data[i].characterID]);
                }
            }
            else
            {
                Debug.LogWarning("ID does not exist, ID: " + data[i].characterID);
            }
        }
    }

    public string getNewData()
    {
        // A new player gets one random character unlocked and selected before the save data is
        // built.
        UnlockRandomCharacter(true);

        CharacterSaveData data = new CharacterSaveData();
        data.allCharacters = new List<CharacterData>();
        data.selectedCharacter = selectedCharacter;

        for (int i = 0; i < allCharacters.Count; i++)
        {
            data.allCharacters.Add(allCharacters[i].data);
        }
        return JsonUtility.ToJson(data);
    }

    public string getSaveData()
    {
        CharacterSaveData data = new CharacterSaveData();
        data.allCharacters = new List<CharacterData>();
        data.selectedCharacter = selectedCharacter;

        for(int i = 0;i < allCharacters.Count;i++)
        {
            data.allCharacters.Add(allCharacters[i].data);
        }
        return JsonUtility.ToJson(data);
    }

    public void LoadGuest()
    {
        UnlockRandomCharacter(true);
    }

    void UnlockRandomCharacter(bool select)
    {
        // Random.Range with int arguments never returns Count, so the index is valid whenever the
        // catalog holds at least one character.
        int ran = UnityEngine.Random.Range(0, allCharacters.Count);
        allCharacters[ran].data.unlocked = true;

        if (select)
        {
            selectedCharacter = allCharacters[ran].data.characterID;
            selectedIndex = ran;
        }
    }

    public void ClearData()
    {
        // The dictionary has one entry per list item, so both counts match; the selection is not
        // cleared.
        for (int i = 0; i < _allCharacters.Count; i++)
        {
           allCharacters[i].data.unlocked = false;
        }
    }

    [EasyEditor.Inspector]
    void Generate () {
        // Replaces the catalog with a new, empty list.
        allCharacters = new List<Character>();
        allCharacters.Clear();
	}


    /// <summary>
    /// Returns true when the ad starts, not when the character is unlocked; the unlock waits for
    /// HandleShowResult.
    /// </summary>
    public bool Beta_Unlock(int index)
    {
        if (allCharacters[index].data.unlocked)
        {
            return false;
        }
        if (Advertisement.IsReady("rewardedVideo"))
        {
            beta_Index = index;

            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);

            return true;
        }
        return false;
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Only a finished ad unlocks and saves; skipped or failed ads leave the character
                // locked.
                allCharacters[beta_Index].data.unlocked = true;
                UserManager.GetInstance().SaveData(SaveType.CHARDATA);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
