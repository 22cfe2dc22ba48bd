/*
 * Drives sign-in against PlayFab and hands off to the data managers once an account is known. At
 * Start it logs the device in by its unique identifier, fetches the GAMEDATA title entry, checks
 * its version and passes the weapon list to WeaponManager. Username, registration and stored
 * custom-id logins all end in HandleLoginResult, and guests go straight to LoadGuest; both paths
 * raise onLoad, let UserManager fill in the player's data, then raise onLoaded. Outcomes reach the
 * UI only through the events, while static fields such as PlayFabId, AccountInfo, loggedIn and
 * noConnection carry the session to other classes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AuthManager : Manager<AuthManager> {
    /// <summary>
    /// Chooses whether DebugMessage writes to the console; direct Debug.Log calls, such as those in
    /// Register, ignore it.
    /// </summary>
    public enum LogType
    {
        Log,
        DontLog
    }
    public LogType logType;
    public string TitleId;

    /// <summary>
    /// Set by HandleLoginResult or PlayAsGuest; UserManager reads its Username when loading ends,
    /// so it must be assigned before hasInitialized or UserManager.LoadGuest runs.
    /// </summary>
    [Space(2)]
    public static UserAccountInfo AccountInfo;

    public delegate void voidEvent();
    public delegate void void_String_Event(string m);

    public event voidEvent onRegisterStart;
    public event voidEvent onLoginStart;
    public event voidEvent onLoad;
    public event voidEvent onLoaded;
    public event void_String_Event onLoginFail;
    public event void_String_Event onRegisterFail;

    /// <summary>
    /// Outcomes of the device login at Start: success once the game data version matches and
    /// weapons are loaded, OnOldVersion on a mismatch, and the fail event for any request error.
    /// </summary>
    public event voidEvent OnEarlyLogin_SUCCESS;
    public event voidEvent OnOldVersion;
    public event void_String_Event OnEarlyLogin_FAIL;

    /// <summary>
    /// Stored as JSON in PlayerPrefs under "LocalUser" by SaveLocalUser; QuickLogin uses only
    /// customId from it.
    /// </summary>
    [Serializable]
    public class LocalUser
    {
        public string userName;
        // Typed into the home page for the login; never saved.
        [NonSerialized]
        public string password;
        public string customId;
    }

    /// <summary>
    /// Sets the title id that every later PlayFab request uses; a null or empty TitleId only logs
    /// and leaves PlayFabSettings as it was.
    /// </summary>
    protected override void ManagerAwake()
    {
        if (TitleId == null || TitleId.Equals(string.Empty))
        {
            DebugMessage("No title");
        }
        else
        {
            PlayFabSettings.TitleId = TitleId;
        }
    }

    void Start()
    {
        AuthenticateWithPlayFab();
    }


    public static string PlayFabId = string.Empty;
    public static bool loggedIn = false;

    public static bool isConnected = false;
    public static bool newPlayer = false;

    public string GameVersion = "0.001";
    public static int serverVersion = 5;

    /// <summary>
    /// Set by LostConnection, which UserManager calls on failures with no response, or by
    /// HandleLoginResult; nothing here sets it back to false.
    /// </summary>
    public static bool noConnection = false;
    public static bool isGuest = false;

    /// <summary>
    /// StartCoroutine finds LoadUserData by name at run time, so renaming that method breaks the
    /// call without a compile error.
    /// </summary>
    public void LoadAllUserData()
    {
        callVoidEvent(onLoad);
        StartCoroutine("LoadUserData");
    }
    public bool loadedAllData()
    {
        return UserManager.isInitialized;
    }

    public void ReloadData()
    {
        UserManager.GetInstance().ReloadData();
        MainMenu.GetInstance().OpenPage(MainMenu.Pages.MainPage);
    }
    IEnumerator LoadUserData()
    {
        UserManager.GetInstance().LoadData();
        // Polls hasInitialized until currency, stats and player data have all loaded; if one of
        // them fails, its flag stays false and onLoaded is not raised.
        yield return new WaitUntil(UserManager.GetInstance().hasInitialized);
        callVoidEvent(onLoaded);
    }

    public void LoadGuest()
    {
        callVoidEvent(onLoad);
        StartCoroutine("LoadGuestUser");
    }
    IEnumerator LoadGuestUser()
    {
        UserManager.GetInstance().LoadGuest();
        // Guest data is filled in at once and sets no initializer flags, so a fixed one-second
        // pause takes the place of the wait used in LoadUserData.
        yield return new WaitForSeconds(1f);
        callVoidEvent(onLoaded);
    }

    // The quick login keeps a random id linked to the account, not the password.
    public void SaveLocalUser(LocalUser newUser)
    {
        newUser.customId = Guid.NewGuid().ToString();
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest { CustomId = newUser.customId }, linked =>
        {
            // Written only inside the success callback, so a failed link leaves any earlier stored
            // user as it was.
            string save = JsonUtility.ToJson(newUser);
            PlayerPrefs.SetString("LocalUser", save);
        }, error => DebugMessage(error.ErrorMessage));
    }

    public bool QuickLogin()
    {
        // Returns true as soon as a stored user is found and the request is sent, not when login
        // succeeds; the outcome arrives through HandleLoginResult or onLoginFail.
        if (PlayerPrefs.HasKey("LocalUser"))
        {
            LocalUser user = JsonUtility.FromJson<LocalUser>(PlayerPrefs.GetString("LocalUser"));
            callVoidEvent(onLoginStart);
            // CreateAccount is false, so an id that is not linked to an account fails instead of
            // creating a new one.
            var request = new LoginWithCustomIDRequest { CustomId = user.customId, CreateAccount = false };
            PlayFabClientAPI.LoginWithCustomID(request, sucess => HandleLoginResult(sucess.PlayFabId),
                error => callVoidEvent_String(onLoginFail, error.ErrorMessage));
            return true;
        }
        return false;
    }

    public void PlayAsGuest()
    {
        isGuest = true;
        //Give Guest an ID
        AccountInfo = new UserAccountInfo();
  
        // Random.Range with int arguments excludes the upper bound, so names run from Guest10000
        // to Guest89999; uniqueness is not checked, and no PlayFab session or PlayFabId is set for
        // guests.
        int num = UnityEngine.Random.Range(10000, 90000);
        AccountInfo.PlayFabId = "Guest" + num;
        AccountInfo.TitleInfo = new UserTitleInfo();
        AccountInfo.Username = AccountInfo.PlayFabId;

        LoadGuest();
    }

    public void Login(string username, string password)
    {
        callVoidEvent(onLoginStart);

        var request = new LoginWithPlayFabRequest
        {
            Username = username,
            Password = password,
            TitleId = PlayFabSettings.TitleId
        };

        PlayFabClientAPI.LoginWithPlayFab(request, (sucess) =>
        {
            DebugMessage("Login Success");
            HandleLoginResult(sucess.PlayFabId);
        },
        (error) =>
        {
            callVoidEvent_String(onLoginFail, error.ErrorMessage);
            DebugMessage(error.ErrorMessage);
        });
    }

    public void Register(string username, string password, string email)
    {
        callVoidEvent(onRegisterStart);
        var request = new RegisterPlayFabUserRequest
        {
            Username = username,
            DisplayName = username,
            Password = password,
            Email = email
        };
        PlayFabClientAPI.RegisterPlayFabUser(request, (sucess) =>
        {
            Debug.Log("Register Success");
            HandleLoginResult(sucess.PlayFabId);
        },
        (error) =>
        {
            callVoidEvent_String(onRegisterFail, error.ErrorMessage);
            Debug.Log(error.ErrorMessage);
        });
    }

    void HandleLoginResult(string _PlayFabId)
    {
        PlayFabId = _PlayFabId;

        AccountInfo = new UserAccountInfo();

        //Get Account Info
        var accountInfoRequest = new GetAccountInfoRequest() { PlayFabId = PlayFabId };
        PlayFabClientAPI.GetAccountInfo(accountInfoRequest, accountInfoResult =>
        {
            // The data load starts before AccountInfo is replaced; hasInitialized reads
            // AccountInfo.Username only after the three later load callbacks have answered, by
            // which time this assignment has run.
            loggedIn = true;
            LoadAllUserData();
            DebugMessage("LOGGED IN! \t Account Info Received Succesfully!");
            AccountInfo = accountInfoResult.AccountInfo;
        }, accountInfoError => {
            AccountInfo = new UserAccountInfo();
            AccountInfo.PlayFabId = _PlayFabId;
            AccountInfo.TitleInfo = new UserTitleInfo();

            // HTTP code zero means no response came back, so only noConnection is set and
            // onLoginFail is not raised; any other code is reported. Either way loggedIn stays
            // false and no data loads.
            if(accountInfoError.HttpCode == 0)
            {
                DebugMessage(accountInfoError.ErrorMessage);
                noConnection = true;
            }
            else
                callVoidEvent_String(onLoginFail, accountInfoError.ErrorMessage);
        });
    }

    public void LogOut()
    {
        // Clears the three managers' local data and returns to the home page; the static
        // PlayFabId, AccountInfo and isGuest keep their values.
        loggedIn = false;
        CharacterManager.GetInstance().ClearData();
        WeaponManager.GetInstance().ClearData();
        UserManager.GetInstance().ClearData();
        MainMenu.GetInstance().OpenPage(MainMenu.Pages.HomePage);
    }
    public void LostConnection()
    {
        noConnection = true;
    }

    #region Log Functions

    public void callVoidEvent(voidEvent m)
    {
        if (m != null)
            m();
    }
    public void callVoidEvent_String(void_String_Event m, string _message)
    {
        if (m != null)
            m(_message);
    }

    private void DebugMessage(string _message)
    {
        if (logType == LogType.Log)
            Debug.Log(_message);
    }
    #endregion


    public void AuthenticateWithPlayFab()
    {
        // CreateAccount is true, so a device seen for the first time gets a new account; the login
        // result is used only to trigger the title data fetch.
        var request = new LoginWithCustomIDRequest { CreateAccount = true, CustomId = PlayFabSettings.DeviceUniqueIdentifier };
        PlayFabClientAPI.LoginWithCustomID(request, EarlyLogin_PASS, EarlyLogin_FAIL);
    }

    void EarlyLogin_PASS(LoginResult obj)
    {
        List<string> keys = new List<string>();
        keys.Add("GAMEDATA");
        var dataRequest = new GetTitleDataRequest { Keys = keys };

        PlayFabClientAPI.GetTitleData(dataRequest, sucess =>
        {
            // The indexer throws if GAMEDATA is absent from the returned title data, so that key
            // must exist.
            string jsonData = sucess.Data["GAMEDATA"];
            GameData Data = JsonUtility.FromJson<GameData>(jsonData);

            // Versions are compared as exact strings, so "0.001" and "0.0010" count as different
            // and raise OnOldVersion.
            if (Data.version != GameVersion)
            {
                if (OnOldVersion != null) OnOldVersion();
            }
            else
            {
                //Get Gun Data
                List<WeaponGunData> gunList = new List<WeaponGunData>();

                // Primary weapons come first, then secondary, in stored order; WeaponManager
                // receives them as one list.
                for (int i = 0; i < Data.primaryWeapons.Count; i++)
                {
                    gunList.Add(Data.primaryWeapons[i]);
                }

                for (int i = 0; i < Data.secondaryWeapons.Count; i++)
                {
                    gunList.Add(Data.secondaryWeapons[i]);
                }

                WeaponManager.GetInstance().LoadGunData(gunList);

                if (OnEarlyLogin_SUCCESS != null) OnEarlyLogin_SUCCESS();
            }
        },
        failure =>
        {
            // A failed title data fetch is reported the same way as a failed device login.
            EarlyLogin_FAIL(failure);
        });
    }

    void EarlyLogin_FAIL(PlayFabError obj)
    {
        // With no subscriber the error is dropped; HTTP code zero is replaced by a fixed
        // no-connection message.
        if (OnEarlyLogin_FAIL == null)
            return;

        if(obj.HttpCode == 0)
        {
            OnEarlyLogin_FAIL("No Connection Detected!");
        }
        else
        {
            OnEarlyLogin_FAIL(obj.ErrorMessage);
        }
    }
}
