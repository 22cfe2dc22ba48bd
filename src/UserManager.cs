/*
 * Holds the signed-in player's balances, statistics and device settings, and moves them between
 * PlayFab, PlayerPrefs and the character and weapon managers. LoadData starts three independent
 * requests, for currency, statistics and saved user data, and each success sets one
 * UserInitializer flag; hasInitialized reports when all three are in, which is what AuthManager
 * waits on. A player with no saved data gets new data built and written, and one with no
 * statistics gets zeros written. Later changes go through SaveData, which gathers requests for
 * half a second and sends one UpdateUserData call, while settings go straight to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;


public class UserManager : Manager<UserManager> {

    public delegate void voidEvent();
    /// <summary>
    /// Raised after statistics are loaded or written, once per statistic.
    /// </summary>
    public static event voidEvent UpdateStat;

    /// <summary>
    /// Receives a currency code and whether the new balance is higher than the old amount passed
    /// in.
    /// </summary>
    public delegate void void_string(string currency, bool increase);
    public static event void_string onUpdateCurrency;
    public static event voidEvent onUpdateCurrencyFail;
    

    /// <summary>
    /// Static so AuthManager can read it; set only by hasInitialized and cleared by ClearData.
    /// </summary>
    [HideInInspector]
    public static bool isInitialized = false;

    //-------------------------------
    private bool isGuest = false;
    private bool shouldSave = false;
    //-------------------------------

    //------ Virtual Currency ------
    public int Gem;
    public int Coin;

    //------------ Stats ------------
    public int XP;
    /// <summary>
    /// Computed from XP on every read.
    /// </summary>
    public int Level
    {
        get { return GetLevelForExperience(XP); }
    }
    public int KillCount;
    public int DeathCount;

    //------------ Login ------------
    private string _userName;
    public string UserName
    {
        get { return _userName; }
    }

    //------- Stored Settings -------
    public SaveMode saveMode;
    /// <summary>
    /// Recreated in ManagerAwake and ClearData, so each new login starts with all three load flags
    /// false.
    /// </summary>
    private UserInitializer initializer;
    /// <summary>
    /// Null until InitUserSettings runs, so every settings getter and setter needs that call first.
    /// </summary>
    private UserSetting userSettings;
    private dataSave dataToSave;

    /// <summary>
    /// Initalize user stuff when account info is loaded
    /// </summary>
    protected override void ManagerAwake()
    {
        initializer = new UserInitializer();
        dataToSave = new dataSave();
    }

    public void ReloadData()
    {
        if(UserManager.onUpdateCurrency != null)
        {
            UserManager.onUpdateCurrency("CO", false);
            UserManager.onUpdateCurrency("GM", false);
        }
    }

    /// <summary>
    /// Loads user data from playfab
    /// </summary>
    public void LoadData()
    {
        // The three requests run at the same time and may answer in any order; InitUserSettings
        // runs at once and needs SoundManager.Instance to exist.
        LoadVirtualCurrency();
        LoadStats();
        LoadPlayerData();
        InitUserSettings();
        // UpdateStats skips its write while isGuest is true, so the flag must be false before the
        // stats callback reaches it for a player with no statistics.
        isGuest = false;
    }

    /// <summary>
    /// Loads guest data
    /// </summary>
    public void LoadGuest()
    {
        // Guest balances are set locally with no server call; updateCoin raises the currency event
        // only if Coin was not already 5000.
        updateCoin(5000, 0);
        updateGem(10,0);
        XP = 0;
        KillCount = 0;
        DeathCount = 0;
        isGuest = true;
        CharacterManager.GetInstance().LoadGuest();
        WeaponManager.GetInstance().LoadGuest();
        InitUserSettings();
        // Reads AccountInfo.Username, so PlayAsGuest must have built AccountInfo first.
        _userName = AuthManager.AccountInfo.Username;
    }

    /// <summary>
    /// Clears all data to default state when user logs out
    /// </summary>
    public void ClearData()
    {
        // Balances and stats keep their values; only load flags, pending saves, the guest flag and
        // the name are reset.
        initializer = new UserInitializer();
        isInitialized = false;
        dataToSave = new dataSave();
        isGuest = false;
        _userName = "";
    }

    /// <summary>
    /// Returns true when user has succesfully loaded
    /// </summary>
    /// <returns></returns>
    public bool hasInitialized()
    {
        // Polled every frame by AuthManager's wait; the first true result also stores the username
        // and sets the static isInitialized.
        if (initializer.allLoaded())
        {
            isInitialized = true;
            _userName = AuthManager.AccountInfo.Username;
            return true;
        } else
        {
            return false;
        }
    }

    /// <summary>
    /// Gathers data in stats class for saving
    /// </summary>
    /// <returns></returns>
    private string getStatsData()
    {
        // Level is stored as derived from XP at this moment.
        return JsonUtility.ToJson(new PlayerStatData { XP = XP, Level = Level, KillCount = KillCount, DeathCount = DeathCount });
    }

    /// <summary>
    /// Gathers stat data for updating
    /// </summary>
    /// <returns></returns>
    private List<StatisticUpdate> getStatUpdateValue(bool _new)
    {
        List<StatisticUpdate> statsToUpdate = new List<StatisticUpdate>();
        int xp = 0;
        // With _new true all three values are zero, giving a new player a starting set of
        // statistics; otherwise the current fields are sent.
        if (_new)
            xp = 0;
        else
            xp = this.XP;
        StatisticUpdate xpStat = new StatisticUpdate()
        {
            StatisticName = "XP",
            Value = xp
        };
        statsToUpdate.Add(xpStat);

        int kill = 0;
        if (_new)
            kill = 0;
        else
            kill = this.KillCount;

        StatisticUpdate killStat = new StatisticUpdate()
        {
            StatisticName = "KillCount",
            Value = kill,
        };
        statsToUpdate.Add(killStat);

        int death = 0;

        if (_new)
            death = 0;
        else
            death = this.DeathCount;
        StatisticUpdate deathStat = new StatisticUpdate()
        {
            StatisticName = "DeathCount",
            Value = death,
        };
        statsToUpdate.Add(deathStat);

        return statsToUpdate;
    }

    /// <summary>
    /// Gets stat data from playfab
    /// </summary>
    private void LoadStats()
    {
        List<string> statNames = new List<string>();
        statNames.Add("XP");
        statNames.Add("KillCount");
        statNames.Add("DeathCount");
        GetPlayerStatisticsRequest statRequest = new GetPlayerStatisticsRequest()
        {
            StatisticNames = statNames
        };

        PlayFabClientAPI.GetPlayerStatistics(statRequest, result =>
        {
            HandleStatLoad(result);
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            initializer.loadedStats = false;
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
                Debug.Log("No Connection");
            }
            else
            {
                
            }
        }
        );
    }

    /// <summary>
    /// Adds each stat value if statNames are found
    /// </summary>
    /// <param name="result"></param>
    private void HandleStatLoad(GetPlayerStatisticsResult result)
    {
        // An empty list means the player has no statistics yet, so zeros are written through
        // UpdateStats(true), which sets loadedStats once the server accepts them.
        if (result.Statistics.Count > 0)
        {
            for (int i = 0; i < result.Statistics.Count; i++)
            {
                // Names outside the switch are ignored; the event and the loaded flag are set once
                // per returned statistic, even if only some of the three come back.
                switch (result.Statistics[i].StatisticName)
                {
                    case "XP":
                        XP = result.Statistics[i].Value;
                        break;
                    case "KillCount":
                        KillCount = result.Statistics[i].Value;
                        break;
                    case "DeathCount":
                        DeathCount = result.Statistics[i].Value;
                        break;
                }
                Debug.Log("Stats Loaded");
                SendVoidEvent(UpdateStat);
                initializer.loadedStats = true;
            }
        }
        else
        {
            XP = 0;
            KillCount = 0;
            DeathCount = 0;
            UpdateStats(true);
            Debug.Log("No Stat, Creating new");
        }
    }

    /// <summary>
    /// Updates player stats
    /// </summary>
    public void UpdateStats(bool createNew)
    {
        // Guests have no PlayFab account, so nothing is sent and loadedStats is not set for them.
        if (isGuest)
        {
            Debug.LogWarning("Player is Guest");
            return;
        }
        List<StatisticUpdate> stats = getStatUpdateValue(createNew);
        UpdatePlayerStatisticsRequest updateStatRequest = new UpdatePlayerStatisticsRequest()
        {
            Statistics = stats
        };
        PlayFabClientAPI.UpdatePlayerStatistics(updateStatRequest, result =>
        {
            if (result != null)
            {
                // Local fields take the sent values only after the server accepts them.
                HandleStats(stats);
                if (createNew)
                {
                    Debug.Log("New STATS CREATED");
                    initializer.loadedStats = true;
                }
            }
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            // Only a failed first write clears loadedStats; a failed later update leaves the flag
            // as it was.
            if (createNew)
                initializer.loadedStats = false;
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            }
            else
            {
                
            }
        }
        );
    }

    /// <summary>
    /// Updates stat values after server has received request
    /// </summary>
    /// <param name="stats"></param>
    private void HandleStats(List<StatisticUpdate> stats)
    {
        if (stats.Count > 0)
        {
            for (int i = 0; i < stats.Count; i++)
            {
                switch (stats[i].StatisticName)
                {
                    case "XP":
                        XP = stats[i].Value;
                        break;
                    case "KillCount":
                        KillCount = stats[i].Value;
                        break;
                    case "DeathCount":
                        DeathCount = stats[i].Value;
                        break;
                }
                SendVoidEvent(UpdateStat);
            }
        }
    }

    /// <summary>
    /// Method to calculate the level given xp
    /// </summary>
    /// <param name="xp"></param>
    /// <returns></returns>
    public virtual int GetLevelForExperience(int xp)
    {
        // Inverse of the threshold in XpRequiredForNextLevel, where level L starts at 500·L·(L−1)
        // XP. For 0 XP, sqrt(0 + 1) = 1 and (1 + 1) / 2 gives level 1; for 1000 XP, sqrt(8 + 1) =
        // 3 gives level 2; for 3000 XP, sqrt(24 + 1) = 5 gives level 3.
        return Mathf.FloorToInt((1f + Mathf.Sqrt(xp / 125f + 1f)) / 2f);
    }

    /// <summary>
    /// Helper method to calculate xp required
    /// </summary>
    /// <param name="n"></param>
    /// <param name="m"></param>
    /// <returns></returns>
    protected virtual int Combinations(int n, int m)
    {
        // Builds n choose m as a running product of (n − i) / (i + 1) and truncates it to int.
        // When m exceeds a non-negative n a zero factor appears, so Combinations(1, 2) is 0, while
        // Combinations(2, 2) is 2 × 0.5 = 1.
        float result = 1;
        for (int i = 0; i < m; ++i)
        {
            result *= (n - i) / (i + 1f);
        }
        return (int)result;
    }

    /// <summary>
    /// Returns xp required for next level
    /// </summary>
    /// <returns></returns>
    public virtual int XpRequiredForNextLevel()
    {
        // Total XP at which the next level starts: level 1 gives 1000 × (1 + 0) = 1000 and level 2
        // gives 1000 × (2 + 1) = 3000, matching GetLevelForExperience.
        return 1000 * (Level + Combinations(Level, 2));
    }

    public virtual int XpRequiredForNextLevel(int _Level)
    {
        return 1000 * (_Level + Combinations(_Level, 2));
    }

    private void updateGem(int amount, int oldAmount)
    {
        // An unchanged balance raises no event; the increase flag compares with oldAmount, not the
        // previous Gem value.
        if (Gem == amount)
            return;
        Gem = amount;
        if (onUpdateCurrency != null)
            onUpdateCurrency("GM", ((amount > oldAmount) ? true : false));
    }
    private void updateCoin(int amount, int oldAmount)
    {
        if (Coin == amount)
            return;
        Coin = amount;
        if (onUpdateCurrency != null)
            onUpdateCurrency("CO", ((amount > oldAmount) ? true : false));
    }

    /// <summary>
    /// Loads virtual currency from playerfab
    /// </summary>
    private void LoadVirtualCurrency()
    {
        GetUserInventoryRequest loadInvRequest = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(loadInvRequest, result =>
        {
            Debug.Log("Currency Loaded");
            // Expects both CO and GM in the returned balances; the dictionary indexer throws if
            // either is absent.
            updateCoin(result.VirtualCurrency["CO"],0);
            updateGem(result.VirtualCurrency["GM"],0);
            initializer.loadedCurrency = true;
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            // Neither branch sets loadedCurrency to true, so hasInitialized keeps returning false
            // after a failure.
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            }
            else
            {
                initializer.loadedCurrency = false;
            }
        }
        );
    }

    /// <summary>
    /// Removes virtual currency from server
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="_amount"></param>
    public void removeVirtualCurrency(string currency, int _amount)
    {
        SubtractUserVirtualCurrencyRequest virtCurRequest = new SubtractUserVirtualCurrencyRequest()
        {
            VirtualCurrency = currency,
            Amount = _amount,
        };
        // The old balance is captured before the request so the event can tell a rise from a fall;
        // any code other than GM is treated as Coin here.
        int oldAmount;
        if (currency == "GM")
            oldAmount = Gem;
        else
            oldAmount = Coin;

        // The local balance changes only when the server reports the new one.
        PlayFabClientAPI.SubtractUserVirtualCurrency(virtCurRequest, result =>
        {
            HandleCurrency(currency, result.Balance, oldAmount);
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            }
            else
            {

            }
        }
        );
    }
    
    /// <summary>
    /// Adds virtual currency to server
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="_amount"></param>
    public void addVirtualCurrency(string currency, int _amount)
    {
        AddUserVirtualCurrencyRequest virtCurRequest = new AddUserVirtualCurrencyRequest()
        {
            VirtualCurrency = currency,
            Amount = _amount
        };
        int oldAmount;
        if (currency == "GM")
            oldAmount = Gem;
        else
            oldAmount = Coin;
        PlayFabClientAPI.AddUserVirtualCurrency(virtCurRequest, result =>
        {
            HandleCurrency(currency, result.Balance, oldAmount);
        }, error =>
        {
            Debug.Log(error.ErrorMessage);
            // A failure with no response marks the connection as lost; any other failure raises
            // onUpdateCurrencyFail, which subtraction failures do not do.
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            } else
                if (onUpdateCurrencyFail != null)
                    onUpdateCurrencyFail();
        }
        );
    }

    /// <summary>
    /// Updates currency amount
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="amount"></param>
    private void HandleCurrency(string currency, int amount, int oldAmount)
    {
        // Codes other than GM and CO are ignored.
        switch (currency)
        {
            case "GM":
                updateGem(amount, oldAmount);
                break;
            case "CO":
                updateCoin(amount, oldAmount);
                break;
        }
    }

    /// <summary>
    /// Checks if gem is enough
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool canBuyWithGem(int amount)
    {
        return Gem >= amount;
    }

    /// <summary>
    /// Checks if coin is enough
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool canBuyWithCoin(int amount)
    {
        return Coin >= amount;
    }

    /// <summary>
    /// Sends a voidEvent to the event if the event is not null
    /// </summary>
    /// <param name="eve"></param>
    private void SendVoidEvent(voidEvent eve)
    {
        if(eve != null)
        {
            eve();
        }
    }

    public void InitUserSettings()
    {
        if (PlayerPrefs.HasKey("SETTINGS"))
        {
            // Settings live in PlayerPrefs on the device rather than in the PlayFab account, so
            // every user of that device shares them.
            userSettings = JsonUtility.FromJson<UserSetting>(PlayerPrefs.GetString("SETTINGS"));
        } else
        {
            // Defaults when nothing is stored: sound and music on, camera effect 0, sensitivity
            // 1.0; they are not written until a setter runs.
            userSettings = new UserSetting();
            userSettings.soundOn = true;
            userSettings.musicOn = true;
            userSettings.cameraEffect = 0;
            userSettings.cameraSensitivity = 1.0f;
        }
        // Passes only the flags; sources already registered keep their mute state.
        SoundManager.Instance.Initialize(userSettings.soundOn, userSettings.musicOn);
    }

    public void SetSound(bool isOn)
    {
        userSettings.soundOn = isOn;
        saveSettings();
    }

    public void SetMusic(bool isOn)
    {
        userSettings.musicOn = isOn;
        saveSettings();
    }

    public float SetSensitivity(float sensitivity)
    {
        userSettings.cameraSensitivity = sensitivity;
        saveSettings();
        return userSettings.cameraSensitivity;
    }

    public int SetCameraEffect(int _effect)
    {
        userSettings.cameraEffect = _effect;
        saveSettings();
        return _effect;
    }

    public object getSettings(int settingsType)
    {
        // Codes 0 to 3 select sound, music, sensitivity and camera effect, returned boxed; any
        // other code returns -1 as a boxed int.
        switch (settingsType)
        {
            case 0:
                return userSettings.soundOn;
            case 1:
                return userSettings.musicOn;
            case 2:
                return userSettings.cameraSensitivity;
            case 3:
                return userSettings.cameraEffect;
            default:
                return -1;
        }
    }

    public float getCameraSensitivity()
    {
        return userSettings.cameraSensitivity;
    }

    public int getCameraEffect()
    {
        return userSettings.cameraEffect;
    }

    public void saveSettings()
    {
        string saveString = JsonUtility.ToJson(userSettings);
        PlayerPrefs.SetString("SETTINGS", saveString);
    }

    // Basic save method
    private void UpdateUserData()
    {
        shouldSave = false;
        // All three JSON strings are built, but only the sections flagged in dataToSave go into
        // the request.
        string wepJsonData = WeaponManager.GetInstance().getSaveData();
        string charJsonData = CharacterManager.GetInstance().getSaveData();
        string sttJsonData = getStatsData();

        var updateusrData = new Dictionary<string, string>();

        if (dataToSave.Stats)
            updateusrData.Add("UserStatData", sttJsonData);
        if (dataToSave.character)
            updateusrData.Add("UserCharacterData", charJsonData);
        if (dataToSave.weapon)
            updateusrData.Add("UserWeaponData", wepJsonData);
        // Flags are cleared before the request is sent, so sections queued while it is in flight
        // wait for the next save; a failure with no response leaves them cleared.
        dataToSave.character = false;
        dataToSave.Stats = false;
        dataToSave.weapon = false;

        // Public permission lets other players read these entries.
        var request = new UpdateUserDataRequest { Data = updateusrData, Permission = UserDataPermission.Public };
        PlayFabClientAPI.UpdateUserData(request, result =>
        {
            Debug.Log("Successfully updated user data");
        }, error =>
        {
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            }
            else
            {
                // Kept pending, so the next save sends them again.
                dataToSave.Stats |= updateusrData.ContainsKey("UserStatData");
                dataToSave.character |= updateusrData.ContainsKey("UserCharacterData");
                dataToSave.weapon |= updateusrData.ContainsKey("UserWeaponData");
            }
        }
        );
    }

    /// <summary>
    /// Grabs player data
    /// </summary>
    private void LoadPlayerData()
    {
        // Statistics are not read here but come from LoadStats; the presence of UserCharacterData
        // alone decides between a new and a returning player.
        List<string> dataToLoad = new List<string>();
        dataToLoad.Add("UserWeaponData");
        dataToLoad.Add("UserCharacterData");
        GetUserDataRequest getusrData = new GetUserDataRequest{Keys = dataToLoad};

        PlayFabClientAPI.GetUserData(getusrData, result =>
        {
            if (!result.Data.ContainsKey("UserCharacterData"))
            {
                Debug.Log("No Data Saved");
                SaveNewPlayer();
            } else {
                // A returning player must also have UserWeaponData, since it is read without a
                // check.
                WeaponSaveData weapData = JsonUtility.FromJson<WeaponSaveData>(result.Data["UserWeaponData"].Value);

                CharacterSaveData charData = JsonUtility.FromJson<CharacterSaveData>(result.Data["UserCharacterData"].Value);

                WeaponManager.GetInstance().LoadSaveData(weapData);
                CharacterManager.GetInstance().LoadData(charData);
                // loadedData becomes true only here or after SaveNewPlayer's write succeeds; the
                // error callback leaves it false.
                initializer.loadedData = true;
            }
        }, error =>
        {
            
            Debug.Log("Error");
        }
        );
    }

    /// <summary>
    /// Gathers data and saves new player
    /// </summary>
    private void SaveNewPlayer()
    {
        // CharacterManager.getNewData unlocks and selects a random character before serializing,
        // so the first save already includes it.
        string wepJsonData = WeaponManager.GetInstance().getNewData();
        string charJsonData = CharacterManager.GetInstance().getNewData();
        string sttJsonData = getStatsData();

        var updateusrData = new Dictionary<string, string>();

        // All three sections are written at once, without the delay SaveData uses.
        updateusrData.Add("UserStatData", sttJsonData);
        updateusrData.Add("UserCharacterData", charJsonData);
        updateusrData.Add("UserWeaponData", wepJsonData);

        var request = new UpdateUserDataRequest { Data = updateusrData, Permission = UserDataPermission.Public };
        PlayFabClientAPI.UpdateUserData(request, result =>
        {
            initializer.loadedData = true;
        }, error =>
        {
            if (error.HttpCode == 0)
            {
                AuthManager.GetInstance().LostConnection();
            }
            else
            {
                
            }
        }
        );
    }

    /// <summary>
    /// Begins delay to saving player data
    /// </summary>
    /// <param name="dataType"></param>
    public void SaveData(SaveType dataType)
    {
        // In OFFLINE mode the request is dropped before any flag is set, so nothing stays queued.
        if (saveMode == SaveMode.OFFLINE)
            return;
        // Each call cancels the pending save and restarts the 0.5 s timer, so SaveData(STATS)
        // followed 0.2 s later by SaveData(CHARDATA) sends one request holding both sections 0.5 s
        // after the second call.
        CancelInvoke("UpdateUserData");
        switch (dataType)
        {
            case SaveType.STATS:
                dataToSave.Stats = true;
                break;
            case SaveType.WEPDATA:
                dataToSave.weapon = true;
                break;
            case SaveType.CHARDATA:
                dataToSave.character = true;
                break;
            default: break;
        }
        // Invoke finds UpdateUserData by name, so renaming that method stops saves without a
        // compile error.
        Invoke("UpdateUserData", 0.5f);
    }
}
/// <summary>
/// Shape of the GAMEDATA title entry read at startup; version must equal AuthManager.GameVersion
/// for the weapon lists to be used.
/// </summary>
public class GameData
{
    public string version = "0.01";
    public List<WeaponGunData> primaryWeapons;
    public List<WeaponGunData> secondaryWeapons;
}
