// Stand-in for the PlayFab title service: an in-process store of accounts, names, statistics, user data and friends (this process only).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.SharedModels;
using UnityEngine;
using UnityEngine.StandIn;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        // When true every call fails with "Cannot resolve destination host".
        public static bool Offline;

        public static string LoggedInPlayFabId
        {
            get { return TitleService.Current?.Id; }
        }

        public static string AddAccount(string displayName, Dictionary<string, int> statistics = null, string androidDeviceId = null)
        {
            if (displayName != null && TitleService.ByName(displayName) != null)
            {
                throw new ArgumentException("display name taken: " + displayName);
            }
            var a = TitleService.Create(androidDeviceId);
            a.Name = displayName;
            foreach (var s in statistics ?? new Dictionary<string, int>())
            {
                a.Stats[s.Key] = s.Value;
            }
            return a.Id;
        }

        public static Dictionary<string, int> GetStatistics(string playFabId)
        {
            var a = TitleService.ById(playFabId);
            return a == null ? new Dictionary<string, int>() : new Dictionary<string, int>(a.Stats);
        }

        public static string GetDisplayName(string playFabId)
        {
            return TitleService.ById(playFabId)?.Name;
        }

        public static void SetUserData(string playFabId, string key, string value)
        {
            TitleService.ById(playFabId).Data[key] = value;
        }

        public static List<FriendInfo> GetFriends(string playFabId)
        {
            var a = TitleService.ById(playFabId);
            return a == null ? new List<FriendInfo>() : a.Friends.Select(f => new FriendInfo
            {
                TitleDisplayName = TitleService.ById(f.Key).Name,
                Tags = new List<string> { f.Value }
            }).ToList();
        }

        // How a statistic combines updates: "Last" (default), "Sum", "Max" or "Min".
        public static void SetAggregation(string statistic, string method)
        {
            TitleService.Aggregation[statistic] = method;
        }
    }

    class Account
    {
        public string Id, Device, Name;
        public Dictionary<string, int> Stats = new Dictionary<string, int>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, string> Friends = new Dictionary<string, string>();
    }

    class PlayFabFailure : Exception
    {
        public PlayFabErrorCode Code;

        public PlayFabFailure(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    static class TitleService
    {
        internal static List<Account> Accounts = new List<Account>();
        internal static Dictionary<string, string> Aggregation = new Dictionary<string, string>();
        internal static Account Current;
        static int created;
        static List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        static TitleService()
        {
            Player.FrameUpdate += Deliver;
            Player.Resetting += () =>
            {
                Accounts.Clear();
                Aggregation.Clear();
                pending.Clear();
                Current = null;
                created = 0;
                PlayFabStandIn.Offline = false;
                PlayFabSettings.TitleId = null;
            };
        }

        internal static Account ById(string id)
        {
            return Accounts.FirstOrDefault(a => a.Id == id);
        }

        internal static Account ByName(string name)
        {
            return Accounts.FirstOrDefault(a => a.Name == name);
        }

        internal static Account Create(string device)
        {
            created++;
            var a = new Account { Id = (0x5EED0000L + created * 7919L).ToString("X16"), Device = device };
            Accounts.Add(a);
            return a;
        }

        internal static void Call<T>(string api, bool needsLogin, Func<T> work, Action<T> ok, Action<PlayFabError> fail) where T : PlayFabResultCommon
        {
            // Offline is read when the call is made, not when it is delivered. Deliver runs the
            // queued work and callback on a frame after the one stamped here, while the SDK's
            // callbacks arrive whenever the network round trip ends.
            bool offline = PlayFabStandIn.Offline;
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
            {
                T result = null;
                var error = new PlayFabError { ApiEndpoint = api };
                try
                {
                    if (offline)
                    {
                        throw new PlayFabFailure(PlayFabErrorCode.ConnectionError, "Cannot resolve destination host");
                    }
                    if (needsLogin && Current == null)
                    {
                        throw new PlayFabFailure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    }
                    result = work();
                }
                catch (PlayFabFailure f)
                {
                    error.Error = f.Code;
                    error.ErrorMessage = f.Message;
                }
                if (result != null)
                {
                    ok?.Invoke(result);
                }
                else
                {
                    fail?.Invoke(error);
                }
            }));
        }

        /// <summary>
        /// In this stub, callbacks fire from the frame update, and only for entries queued on an
        /// earlier frame. Any exception they throw is recorded in Player.Exceptions and logged
        /// rather than passed on.
        /// </summary>
        static void Deliver()
        {
            var due = pending.Where(p => p.Key < Time.frameCount).ToList();
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception e)
                {
                    Player.Exceptions.Add(e);
                    Debug.LogException(e);
                }
            }
        }

        internal static LoginResult Login(LoginWithAndroidDeviceIDRequest r)
        {
            if (string.IsNullOrEmpty(r.AndroidDeviceId))
            {
                throw new PlayFabFailure(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
            }
            var a = Accounts.FirstOrDefault(x => x.Device == r.AndroidDeviceId);
            if (a == null && r.CreateAccount != true)
            {
                throw new PlayFabFailure(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            Current = a = a ?? Create(r.AndroidDeviceId);
            var info = r.InfoRequestParameters;
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info != null && info.GetPlayerProfile)
            {
                payload.PlayerProfile = new PlayerProfileModel { DisplayName = a.Name };
            }
            if (info != null && info.GetUserData)
            {
                payload.UserData = a.Data.Where(d => info.UserDataKeys == null || info.UserDataKeys.Contains(d.Key))
                    .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
            }
            return new LoginResult { PlayFabId = a.Id, InfoResultPayload = payload };
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            var a = r.TitleDisplayName == null ? Current : ByName(r.TitleDisplayName);
            if (a == null)
            {
                throw new PlayFabFailure(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = a.Id } };
        }

        internal static UpdateUserTitleDisplayNameResult SetDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            if (r.DisplayName == null || r.DisplayName.Length < 3 || r.DisplayName.Length > 25)
            {
                throw new PlayFabFailure(PlayFabErrorCode.InvalidParams, "DisplayName must be between 3 and 25 characters");
            }
            var holder = ByName(r.DisplayName);
            if (holder != null && holder != Current)
            {
                throw new PlayFabFailure(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
            Current.Name = r.DisplayName;
            return new UpdateUserTitleDisplayNameResult();
        }

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest r)
        {
            int max = r.MaxResultsCount ?? 10;
            if (string.IsNullOrEmpty(r.StatisticName) || max < 0 || max > 100)
            {
                throw new PlayFabFailure(PlayFabErrorCode.InvalidParams, "Invalid leaderboard request");
            }
            var rows = Accounts.Where(a => a.Stats.ContainsKey(r.StatisticName)).OrderByDescending(a => a.Stats[r.StatisticName]).Take(max);
            return new GetLeaderboardResult
            {
                Leaderboard = rows.Select((a, i) => new PlayerLeaderboardEntry { DisplayName = a.Name, PlayFabId = a.Id, Position = i, StatValue = a.Stats[r.StatisticName] }).ToList()
            };
        }

        internal static UpdatePlayerStatisticsResult UpdateStatistics(UpdatePlayerStatisticsRequest r)
        {
            if (r.Statistics == null)
            {
                throw new PlayFabFailure(PlayFabErrorCode.InvalidParams, "Statistics is required");
            }
            foreach (var u in r.Statistics)
            {
                string how;
                Aggregation.TryGetValue(u.StatisticName, out how);
                int old;
                bool had = Current.Stats.TryGetValue(u.StatisticName, out old);
                Current.Stats[u.StatisticName] = !had ? u.Value : how == "Sum" ? old + u.Value : how == "Max" ? Math.Max(old, u.Value) : how == "Min" ? Math.Min(old, u.Value) : u.Value;
            }
            return new UpdatePlayerStatisticsResult();
        }

        // Cloud scripts AddFriend, AcceptFriend, RemoveFriend; tags: "requestee" (I asked them), "requester" (they asked me), "confirmed".
        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest r)
        {
            var p = r.FunctionParameter;
            var id = p?.GetType().GetProperty("OtherPlayer")?.GetValue(p) as string;
            var other = ById(id);
            string tag, code = "-1", message = "OK";
            Current.Friends.TryGetValue(id ?? "", out tag);
            if (!new[] { "AddFriend", "AcceptFriend", "RemoveFriend" }.Contains(r.FunctionName))
            {
                throw new PlayFabFailure(PlayFabErrorCode.CloudScriptNotFound, "No function named " + r.FunctionName + " was found to execute");
            }
            if (other == null)
            {
                code = "1";
                message = "Player not found";
            }
            else if (other == Current)
            {
                code = "2";
                message = "You cannot befriend yourself";
            }
            else if (r.FunctionName == "AddFriend" && tag != null)
            {
                code = "3";
                message = tag == "confirmed" ? "Already friends" : "Friend request already exists";
            }
            else if (r.FunctionName == "AcceptFriend" && tag != "requester")
            {
                code = "4";
                message = "No friend request from this player";
            }
            else if (r.FunctionName == "RemoveFriend" && tag == null)
            {
                code = "5";
                message = "Not in friend list";
            }
            else
            {
                Link(Current, other, r.FunctionName == "AddFriend" ? "requestee" : r.FunctionName == "AcceptFriend" ? "confirmed" : null);
                Link(other, Current, r.FunctionName == "AddFriend" ? "requester" : r.FunctionName == "AcceptFriend" ? "confirmed" : null);
                other.Data["friend"] = string.Join(",", other.Friends.Select(f => f.Key + ":" + f.Value));
            }
            // Revision is fixed at 1 in this stub, while the service reports the revision of the
            // script it ran.
            return new ExecuteCloudScriptResult { FunctionResult = new JsonObject { { "code", new[] { code } }, { "message", new[] { message } } }, Revision = 1 };
        }

        static void Link(Account a, Account b, string tag)
        {
            if (tag == null)
            {
                a.Friends.Remove(b.Id);
            }
            else
            {
                a.Friends[b.Id] = tag;
            }
        }
    }
}
