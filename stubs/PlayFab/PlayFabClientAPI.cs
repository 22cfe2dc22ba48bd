// Stand-in for the PlayFab client SDK: settings, error and the callback API, answered by LocalServer on a later frame.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;

        public static string DeviceUniqueIdentifier
        {
            // Here a hash of machine and user name, the same on each run for one user on one
            // machine; the Unity SDK reads the device identifier from SystemInfo.
            get { return LocalServer.Hash(Environment.MachineName + "/" + Environment.UserName); }
        }
    }

    /// <summary>
    /// Only the HTTP code and message; the SDK's error also carries an error code enum and
    /// per-field details.
    /// </summary>
    public class PlayFabError
    {
        public int HttpCode;
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        // The server answers at once; the reply reaches the caller at the start of the next frame, as a web request would.
        static void Send<T>(Func<T> call, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            try
            {
                T result = call();
                UnityEngine.Engine.Later(() => resultCallback?.Invoke(result));
            }
            catch (LocalServer.Failure f)
            {
                PlayFabError error = new PlayFabError { HttpCode = f.HttpCode, ErrorMessage = f.Message };
                UnityEngine.Engine.Later(() => errorCallback?.Invoke(error));
            }
        }

        /// <summary>
        /// These calls take no customData or extraHeaders arguments, unlike the SDK's.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.LoginWithCustomID(request), resultCallback, errorCallback);

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.LinkCustomID(request), resultCallback, errorCallback);

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.LoginWithPlayFab(request), resultCallback, errorCallback);

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.RegisterPlayFabUser(request), resultCallback, errorCallback);

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.GetAccountInfo(request), resultCallback, errorCallback);

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.GetTitleData(request), resultCallback, errorCallback);

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.GetPlayerStatistics(request), resultCallback, errorCallback);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.UpdatePlayerStatistics(request), resultCallback, errorCallback);

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.GetUserData(request), resultCallback, errorCallback);

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.UpdateUserData(request), resultCallback, errorCallback);

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.GetUserInventory(request), resultCallback, errorCallback);

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.ChangeCurrency(request.VirtualCurrency, request.Amount, false), resultCallback, errorCallback);

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
            => Send(() => LocalServer.ChangeCurrency(request.VirtualCurrency, request.Amount, true), resultCallback, errorCallback);
    }
}
