// Stand-in for the PlayFab client SDK: the request and result models the game sends and reads.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
    public class LoginWithPlayFabRequest { public string Username; public string Password; public string TitleId; }
    public class LoginResult { public string PlayFabId; }
    public class LinkCustomIDRequest { public string CustomId; }
    public class LinkCustomIDResult { }

    public class RegisterPlayFabUserRequest { public string Username; public string DisplayName; public string Password; public string Email; }
    public class RegisterPlayFabUserResult { public string PlayFabId; }

    public class GetAccountInfoRequest { public string PlayFabId; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo { public string PlayFabId; public string Username; public UserTitleInfo TitleInfo; }
    /// <summary>
    /// Empty in this stub; the SDK's UserTitleInfo carries fields such as DisplayName.
    /// </summary>
    public class UserTitleInfo { }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    public class StatisticValue { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsResult { }

    /// <summary>
    /// Only Public exists here; the SDK's enum also has Private.
    /// </summary>
    public enum UserDataPermission { Public }
    public class GetUserDataRequest { public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission Permission; }
    public class UpdateUserDataResult { }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public Dictionary<string, int> VirtualCurrency; }
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    /// <summary>
    /// Only the balance here; the SDK's result also gives the change, currency code and player id.
    /// </summary>
    public class ModifyUserVirtualCurrencyResult { public int Balance; }
}
