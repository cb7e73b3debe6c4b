/*
 * Keeps one persistent manager that logs in to PlayFab by device ID and wraps client and
 * cloud-script calls for friends, display names, leaderboards and statistics. Methods that need a
 * session check login first; if it is missing or Relogin is set, they park a retry in a per-kind
 * slot of SuccessEvent/FailEvent and start Login. OnLoginSuccess drains those slots and
 * OnLoginFailure reports to them, so at most one pending call per kind survives a login.
 * Statistics are synced by comparing local SaveSystem values with the last values sent, which are
 * kept in PlayerPrefs under "sync_" plus the record name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayFabManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first instance's Start; other methods call through it.
    /// </summary>
    public static PlayFabManager instatiate = null;

    // Result
    public List<PlayerLeaderboardEntry> currentTop100LB = new List<PlayerLeaderboardEntry> ();
    /// <summary>
    /// Filled by GetPlayerLeaderboard in isLobby mode, which asks for 13 entries.
    /// </summary>
    public List<PlayerLeaderboardEntry> currentTop10LB = new List<PlayerLeaderboardEntry> ();
    public List<PlayerLeaderboardEntry> currentTop1LB = new List<PlayerLeaderboardEntry> ();

    // Data Changed
    public bool PlayerDataChanged = false;

    /// <summary>
    /// Selects the leaderboard size and target list: OnlyFirst gives 1, isLobby 13, Standard 100.
    /// </summary>
    public enum Mode
    {
        Standard, isLobby, OnlyFirst
    }

    // temp
    Action[] SuccessEvent = new Action[3];
    /// <summary>
    /// Slot 0 is the display-name retry, 1 the leaderboard retry and 2 the statistics retry; a
    /// second call of the same kind before login finishes overwrites the slot.
    /// </summary>
    Action<PlayFabError>[] FailEvent = new Action<PlayFabError>[3];

    [System.Serializable]
    public class SyncRecord
    {
        /// <summary>
        /// Key under which SaveSystem holds the local value; PlayerPrefs keeps the last synced
        /// value under "sync_" + Name.
        /// </summary>
        public string Name;

        /// <summary>
        /// Statistics that receive the difference between the local value and the last synced one.
        /// </summary>
        public string[] SumRecords;
        /// <summary>
        /// Statistics that receive the full local value.
        /// </summary>
        public string[] MaximumRecords;
    }

    [SerializeField]
    public SyncRecord[] syncRecords;

    /// <summary>
    /// Shape JsonUtility fills from a cloud script's FunctionResult; code[0] of "-1" is what
    /// AddFriend treats as success.
    /// </summary>
    public class ECSResult
    {
        public string[] code;
        public string[] message;
    }

    // Start 함수는 레벨이 변해도 유지되는 오브젝트에 정말 중요한 함수.
    public void Start ()
    {
        // 이미 managerinstance가 생성된 경우
        if (instatiate != null)
        {
            // A duplicate arriving with a new scene still triggers a sync check before it removes
            // itself, so the surviving instance uploads any change.
            CheckSync ();
            Destroy (gameObject);
            return;
        }
        instatiate = this;

        DontDestroyOnLoad (gameObject);

        Login ();
    }

    /// <summary>
    /// Appends each item's text followed by ", ", trailing separator included; for {"a","b"} the
    /// result is "a, b, ".
    /// </summary>
    string Concat (object[] array)
    {
        string cr = string.Empty;
        foreach (var ar in array)
        {
            cr += ar.ToString ();
            cr += ", ";
        }
        return cr;
    }

    /// <summary>
    /// Resolves the display name to a PlayFabId first, then passes that id to the "AddFriend" cloud
    /// script; a failure at either step reaches errorcallback.
    /// </summary>
    public void AddFriend (string name, Action callback = null, Action<PlayFabError> errorcallback = null)
    {
        var accountRequest = new GetAccountInfoRequest ();
        accountRequest.TitleDisplayName = name;
        PlayFabClientAPI.GetAccountInfo (accountRequest, (GetAccountInfoResult requestCallback) =>
        {
            string FriendPFId = requestCallback.AccountInfo.PlayFabId;
            var request = new ExecuteCloudScriptRequest ();
            request.FunctionName = "AddFriend";
            request.FunctionParameter = new
            {
                OtherPlayer = FriendPFId
            };

            PlayFabClientAPI.ExecuteCloudScript (request, (ExecuteCloudScriptResult requestCallback2) =>
            {
                var result = JsonUtility.FromJson<ECSResult> (requestCallback2.FunctionResult.ToString ());
                Debug.LogError (requestCallback2.Revision + ", " + Concat (result.code) + ", " + Concat (result.message));
                // Any code other than "-1" is turned into a PlayFabError whose ErrorMessage is
                // that code.
                if (result.code[0] == "-1")
                {
                    callback?.Invoke ();
                }
                else
                {
                    var error = new PlayFabError ();
                    error.ErrorMessage = result.code[0];
                    errorcallback?.Invoke (error);
                }
            }, (PlayFabError error) =>
            {
                errorcallback?.Invoke (error);
            });
        }, (PlayFabError error) =>
        {
            errorcallback?.Invoke (error);
        });
    }

    public void AcceptFriend (string pfid, Action callback = null, Action<PlayFabError> errorcallback = null)
    {
        var request = new ExecuteCloudScriptRequest ();
        request.FunctionName = "AcceptFriend";
        request.FunctionParameter = new
        {
            OtherPlayer = pfid
        };

        PlayFabClientAPI.ExecuteCloudScript (request, (ExecuteCloudScriptResult requestCallback2) =>
        {
            var result = JsonUtility.FromJson<ECSResult> (requestCallback2.FunctionResult.ToString ());
            Debug.LogError (requestCallback2.Revision + ", " + Concat (result.code) + ", " + Concat (result.message));
            // Unlike AddFriend, the returned code is not checked; any completed script run counts
            // as success.
            callback?.Invoke ();
        }, (PlayFabError error) =>
        {
            errorcallback?.Invoke (error);
        });
    }

    public void RemoveFriend (string pfid, Action callback = null, Action<PlayFabError> errorcallback = null)
    {
        var request = new ExecuteCloudScriptRequest ();
        request.FunctionName = "RemoveFriend";
        request.FunctionParameter = new
        {
            OtherPlayer = pfid
        };

        PlayFabClientAPI.ExecuteCloudScript (request, (ExecuteCloudScriptResult requestCallback2) =>
        {
            var result = JsonUtility.FromJson<ECSResult> (requestCallback2.FunctionResult.ToString ());
            Debug.LogError (requestCallback2.Revision + ", " + Concat (result.code) + ", " + Concat (result.message));
            callback?.Invoke ();
        }, (PlayFabError error) =>
        {
            errorcallback?.Invoke (error);
        });
    }
    public void GetFriends (Action<GetFriendsListResult> callback = null, Action<PlayFabError> errorcallback = null)
    {
        var getfi = new GetFriendsListRequest ();
        PlayFabClientAPI.GetFriendsList (getfi, callback, errorcallback);
    }
    public void GetFriends ()
    {

    }

    /// <summary>
    /// Stops at the first record whose local value differs from the synced one; the -2000 default
    /// makes a never-synced record count as changed unless its value is -2000.
    /// </summary>
    public void CheckSync ()
    {
        bool shouldSync = false;
        foreach (var record in syncRecords)
        {
            if (PlayerPrefs.GetInt ("sync_" + record.Name, -2000) != SaveSystem.GetInt (record.Name))
            {
                shouldSync = true;
                break;
            }
        }
        if (shouldSync)
        {
            // Goes through the singleton, so the statistics sent use its syncRecords even when a
            // duplicate ran the check.
            instatiate.UpdatePlayerStatistics ();
        }
    }

    public void Login ()
    {
        // Clears the flag that the guarded methods read, so queued retries run against the new
        // session.
        Relogin = false;
        if (string.IsNullOrEmpty (PlayFabSettings.TitleId))
        {
            PlayFabSettings.TitleId = "YOUR_TITLE_ID";
        }

        // CreateAccount makes a first launch register the device; the profile and "friend" user
        // data come back in the login payload for OnLoginSuccess.
        var request = new LoginWithAndroidDeviceIDRequest
        {
            TitleId = PlayFabSettings.TitleId,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            OS = SystemInfo.operatingSystem,
            AndroidDevice = SystemInfo.deviceModel,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
            {
                GetPlayerProfile = true,
                GetUserData = true,
                UserDataKeys = new List<string> { "friend" }
            },
            CreateAccount = true
        };

        PlayFabClientAPI.LoginWithAndroidDeviceID (request, OnLoginSuccess, OnLoginFailure);
    }

    /// <summary>
    /// Pushes the locally stored name; when it is taken, appends a random number from 10 to 99 and
    /// retries, so each clash adds another suffix, e.g. "Sam" then "Sam42" then "Sam4217".
    /// </summary>
    void SetName ()
    {
        instatiate.UpdateDisplayName (PlayerPrefs.GetString ("yourname"), (result2) =>
        {
            Debug.LogError ("Success name Set");
        },
            error =>
            {
                Debug.LogError ("Fail name Set" + error.Error + ", " + error.ErrorMessage);
                if (error.Error == PlayFabErrorCode.NameNotAvailable)
                {
                    PlayerPrefs.SetString ("yourname", PlayerPrefs.GetString ("yourname") + UnityEngine.Random.Range (10, 100));
                    // Refreshes any name field on screen so it shows the suffixed name.
                    var inputname = FindObjectOfType<InputFieldName> ();
                    if (inputname)
                    {
                        inputname.UpdateName ();
                    }
                    SetName ();
                }
            }
        );
    }

    void OnLoginSuccess (LoginResult result)
    {
        // Runs before the queued retries, so a parked statistics upload may also have been started
        // by this check.
        CheckSync ();
        StopTimeOut ();
        PlayerPrefs.SetString ("PlayFabId", result.PlayFabId);

        var profile = result.InfoResultPayload.PlayerProfile;
        if (profile != null && !string.IsNullOrEmpty (profile.DisplayName))
        {
            // The local name wins: a server name that differs, or none at all, is overwritten with
            // it.
            if (profile.DisplayName != PlayerPrefs.GetString ("yourname"))
            {
                SetName ();
            }
        }
        else
        {
            SetName ();
        }

        var userData = result.InfoResultPayload.UserData;
        if (userData != null)
        {
            foreach (var r in userData)
            {
                Debug.LogError ("data: " + r.Key + ", " + r.Value.Value);
            }
            if (userData.ContainsKey ("friend"))
            {
                var data = userData["friend"].Value;
                // A changed friend value shows the alert and resets the opened flag, so the alert
                // stays until the player looks at friends.
                if (PlayerPrefs.GetString ("stored_friend") != data)
                {
                    FindObjectOfType<MenuScript> ().FriendAlert.SetActive (true);
                    PlayerPrefs.SetInt ("friendsopened", 0);
                    PlayerPrefs.SetString ("stored_friend", data);
                }
            }

        }

        // Each slot is cleared before its action runs, so a retry that queues itself again keeps
        // its new entry.
        for (int i = 0; i < FailEvent.Length; i++)
        {
            FailEvent[i] = null;
            Action queued = SuccessEvent[i];
            SuccessEvent[i] = null;
            if (queued != null)
                queued ();
        }

        var inputname2 = FindObjectOfType<InputFieldName> ();
        if (inputname2)
        {
            inputname2.UpdateName ();
        }
    }
    void OnLoginFailure (PlayFabError error)
    {
        Debug.LogError (error.ErrorMessage);
        Debug.LogError (error.GenerateErrorReport ());
        StopTimeOut ();
        // Every parked failure handler hears this error once; parked retries are dropped without
        // running.
        for (int i = 0; i < FailEvent.Length; i++)
        {
            if (FailEvent[i] != null)
            {
                FailEvent[i] (error);
                FailEvent[i] = null;
            }
        }
        for (int i = 0; i < SuccessEvent.Length; i++)
        {
            SuccessEvent[i] = null;
        }
    }

    public void UpdateDisplayName (string displayName, Action<UpdateUserTitleDisplayNameResult> callback = null, Action<PlayFabError> errorcallback = null)
    {
        // Names of two characters or fewer are rejected before any request: "ab" fails here, "abc"
        // goes on.
        if (displayName.Length <= 2)
        {
            if (errorcallback != null)
            {
                var error = new PlayFabError ();
                error.ErrorMessage = "必须在3到15个字符之间";
                errorcallback (error);
            }
            return;
        }

        if (!PlayFabClientAPI.IsClientLoggedIn () || Relogin)
        {
            // The retry repeats this call with the same arguments once login succeeds.
            SuccessEvent[0] = () => UpdateDisplayName (displayName, callback, errorcallback);
            FailEvent[0] = errorcallback;
            Login ();
            return;
        }
        var request = new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = displayName,
        };
        PlayFabClientAPI.UpdateUserTitleDisplayName (request, (requestCallback) =>
        {
            StopTimeOut ();
            if (callback != null)
                callback (requestCallback);
            PlayerDataChanged = true;
        }, error =>
        {
            StopTimeOut ();
            errorcallback?.Invoke (error);
        });

        StopTimeOut ();
    }

    Coroutine CTimeout;
    /// <summary>
    /// Set by TimeOut and cleared by Login; while true every guarded method logs in again before
    /// working.
    /// </summary>
    bool Relogin = false;

    public void GetPlayerLeaderboard (string stat, Mode mode, UnityAction callback = null, Action<PlayFabError> errorcallback = null)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn () || Relogin)
        {
            SuccessEvent[1] = () => GetPlayerLeaderboard (stat, mode, callback, errorcallback);
            FailEvent[1] = errorcallback;
            Login ();
            return;
        }
        GetLeaderboardRequest request = new GetLeaderboardRequest ();

        // The mode picks both how many rows to ask for and, in the callback, which list the rows
        // replace.
        if (mode == Mode.OnlyFirst)
            request.MaxResultsCount = 1;
        else if (mode == Mode.isLobby)
            request.MaxResultsCount = 13;
        else
            request.MaxResultsCount = 100;

        request.StatisticName = stat;
        PlayFabClientAPI.GetLeaderboard (request, (result) =>
        {
            StopTimeOut ();
            if (mode == Mode.OnlyFirst)
                currentTop1LB = result.Leaderboard;
            else if (mode == Mode.isLobby)
                currentTop10LB = result.Leaderboard;
            else
                currentTop100LB = result.Leaderboard;
            if (callback != null)
                callback ();
        },
            (error) =>
            {
                StopTimeOut ();
                if (errorcallback != null)
                    errorcallback (error);
            }
        );
        StopTimeOut ();
    }

    // 서버에 대해서 응답이 없을때 취소 시키는 쿠루틴 입니다.
    IEnumerator TimeOut (Action callback)
    {
        // After four seconds without being stopped, marks the session for re-login and runs the
        // callback.
        yield return new WaitForSeconds (4);
        Relogin = true;
        callback();
    }
    void StopTimeOut ()
    {
    }

    public void UpdatePlayerStatistics ()
    {
        if (!PlayFabClientAPI.IsClientLoggedIn () || Relogin)
        {
            // No failure handler is parked for this slot, so a failed login simply drops the
            // upload.
            SuccessEvent[2] = UpdatePlayerStatistics;
            Login ();
            return;
        }
        var request = new UpdatePlayerStatisticsRequest ();
        request.Statistics = new List<StatisticUpdate> ();

        foreach (var record in syncRecords)
        {
            // Only changed records are sent; the delta below uses a default of 0, so a
            // never-synced record with local value 30 sends 30 to both sum and maximum statistics.
            if (PlayerPrefs.GetInt ("sync_" + record.Name, -2000) != SaveSystem.GetInt (record.Name))
            {
                for (int i = 0; i < record.SumRecords.Length; i++)
                {
                    // With 150 stored locally and 100 last synced, each sum statistic receives 50.
                    request.Statistics.Add (new StatisticUpdate { StatisticName = record.SumRecords[i], Value = SaveSystem.GetInt (record.Name) - PlayerPrefs.GetInt ("sync_" + record.Name, 0) });
                }
                for (int i = 0; i < record.MaximumRecords.Length; i++)
                {
                    request.Statistics.Add (new StatisticUpdate { StatisticName = record.MaximumRecords[i], Value = SaveSystem.GetInt (record.Name) });
                }
            }
        }

        PlayFabClientAPI.UpdatePlayerStatistics (request, (result) =>
        {
            StopTimeOut ();
            // Every record's synced value is reset to its current local value, changed or not, so
            // the next CheckSync sees no difference.
            foreach (var record in syncRecords)
            {
                PlayerPrefs.SetInt ("sync_" + record.Name, SaveSystem.GetInt (record.Name));
            }
            PlayerDataChanged = true;

        }, (error) =>
        {
            StopTimeOut ();
            Debug.LogError (error.GenerateErrorReport ());
        });
        StopTimeOut ();
    }
}
