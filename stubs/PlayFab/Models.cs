// Stand-in for the PlayFab SDK's data models: ClientModels used by the game, SharedModels bases, PlayStream enums, PlayFab.Json.
using System.Collections.Generic;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
    }
}

namespace PlayFab.PlayStreamModels
{
    /// <summary>
    /// This stub declares no members, unlike the SDK's ContinentCode, which lists the continent
    /// codes.
    /// </summary>
    public enum ContinentCode { }

    /// <summary>
    /// This stub declares no members, unlike the SDK's CountryCode, which lists the country codes.
    /// </summary>
    public enum CountryCode
    {
    }
}

namespace PlayFab.Json
{
    // What ExecuteCloudScriptResult.FunctionResult holds: a JSON object whose ToString() is its JSON text.
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return System.Text.Json.JsonSerializer.Serialize<Dictionary<string, object>>(this);
        }
    }
}

namespace PlayFab.ClientModels
{
    using PlayFab.SharedModels;

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetPlayerProfile;
        public bool GetUserData;
        public List<string> UserDataKeys;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public bool? CreateAccount;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, UserDataRecord> UserData;
    }

    /// <summary>
    /// This stub carries only PlayFabId and the info payload, while the SDK's LoginResult also has
    /// fields such as SessionTicket and NewlyCreated.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string TitleDisplayName;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
        public int Revision;
    }

    /// <summary>
    /// This stub's friend entry has no FriendPlayFabId, unlike the SDK's FriendInfo, which has one.
    /// </summary>
    public class FriendInfo
    {
        public string TitleDisplayName;
        public List<string> Tags;
    }

    public class GetFriendsListRequest : PlayFabRequestCommon
    {
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public int? MaxResultsCount;
        public string StatisticName;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon
    {
    }
}
