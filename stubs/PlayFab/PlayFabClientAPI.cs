// Stand-in for the PlayFab SDK's client API surface (PlayFabClientAPI, PlayFabSettings, PlayFabError), served by TitleService.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    public enum PlayFabErrorCode
    {
        ConnectionError = 2,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        NameNotAvailable = 1058,
        NotAuthenticated = 1074,
        CloudScriptNotFound = 1264
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        /// <summary>
        /// This stub's report is only the endpoint and message, while the SDK's report also appends
        /// any ErrorDetails entries.
        /// </summary>
        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return TitleService.Current != null;
        }

        /// <summary>
        /// customData and extraHeaders are ignored in this stub, unlike the SDK, which hands
        /// customData back on the result and sends extraHeaders with the request.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Neither request.TitleId nor PlayFabSettings.TitleId is checked in this stub, while
            // the SDK reports an error when no title ID is set.
            TitleService.Call("/Client/LoginWithAndroidDeviceID", false, () => TitleService.Login(request), resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/GetAccountInfo", true, () => TitleService.GetAccountInfo(request), resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/ExecuteCloudScript", true, () => TitleService.ExecuteCloudScript(request), resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/GetFriendsList", true, () => new GetFriendsListResult { Friends = PlayFabStandIn.GetFriends(TitleService.Current.Id) }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/UpdateUserTitleDisplayName", true, () => TitleService.SetDisplayName(request), resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/GetLeaderboard", true, () => TitleService.GetLeaderboard(request), resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            TitleService.Call("/Client/UpdatePlayerStatistics", true, () => TitleService.UpdateStatistics(request), resultCallback, errorCallback);
        }
    }
}
