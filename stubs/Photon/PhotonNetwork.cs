// Stand-in for Photon PUN's PhotonNetwork: offline mode fully local; online mode talks to the in-process StandInServer.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using StandInPlayer = UnityEngine.StandIn.Player;

public static partial class PhotonNetwork
{
    static bool offline;
    static bool online;
    static bool connecting;
    static bool busy;
    static bool lobby;
    static bool lobbyPending;
    static Room current;
    static PhotonPlayer local = new PhotonPlayer(1, "", true);
    static int lastViewId;
    static readonly List<(int frame, Action action)> later = new List<(int, Action)>();

    static PhotonNetwork()
    {
        StandInPlayer.FrameUpdate += RunLater;
        StandInPlayer.Resetting += Clear;
    }

    static void Clear()
    {
        offline = online = connecting = busy = lobby = lobbyPending = false;
        current = null;
        local = new PhotonPlayer(1, "", true);
        lastViewId = 0;
        later.Clear();
        autoJoinLobby = true;
        StandInServer.Clear();
    }

    /// <summary>
    /// Answers are queued for the first frame update of a later frame, so each callback comes
    /// exactly one frame on; PUN answers whenever the server's reply arrives.
    /// </summary>
    static void Later(Action action)
    {
        later.Add((Time.frameCount, action));
    }

    static void RunLater()
    {
        int frame = Time.frameCount;
        var due = later.FindAll(l => l.frame < frame);
        later.RemoveAll(l => l.frame < frame);
        foreach (var l in due)
        {
            l.action();
        }
    }

    internal static void Send(string method, object value = null)
    {
        StandInPlayer.SendToAll(method, value);
    }

    public static bool autoJoinLobby = true;

    public static bool offlineMode
    {
        get
        {
            return offline;
        }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && (online || connecting))
            {
                Debug.LogError("offline mode refused: still connected");
                return;
            }
            offline = value;
            current = null;
            local.ID = 1;
            if (value)
            {
                Send("OnConnectedToMaster");
            }
        }
    }

    public static bool connected => offline || online;
    public static Room room => current;
    public static PhotonPlayer player => local;
    public static bool isMasterClient => offline || (current != null && current.masterId == local.ID);
    public static PhotonPlayer[] playerList => current != null ? current.players.ToArray() : new[] { local };
    /// <summary>
    /// Local time since startup in milliseconds, not the server clock shared by every client that
    /// PUN gives.
    /// </summary>
    public static int ServerTimestamp => (int)(Time.timeAsDouble * 1000);

    public static string playerName
    {
        get
        {
            return local.NickName;
        }
        set
        {
            local.NickName = value;
        }
    }

    /// <summary>
    /// gameVersion is ignored here, so all clients see the same rooms; Photon keeps clients with
    /// different game versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline || online || connecting)
        {
            Debug.LogWarning("connect refused: already connected or connecting");
            return false;
        }
        connecting = true;
        Later(() =>
        {
            if (!connecting)
            {
                return;
            }
            connecting = false;
            if (StandInServer.Unreachable)
            {
                Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            online = true;
            Send("OnConnectedToMaster");
            if (autoJoinLobby && online && !busy && current == null)
            {
                JoinLobby();
            }
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (!online || current != null)
        {
            Debug.LogError("lobby join refused: not connected or in a room");
            return false;
        }
        if (lobby || lobbyPending)
        {
            return true;
        }
        lobbyPending = true;
        Later(() =>
        {
            if (!online || !lobbyPending)
            {
                return;
            }
            lobbyPending = false;
            lobby = true;
            Send("OnJoinedLobby");
        });
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (current != null)
            {
                Debug.LogError("offline room refused: already in a room");
                return false;
            }
            EnterOffline(roomName, roomOptions, true);
            return true;
        }
        if (!ReadyForRoom("CreateRoom"))
        {
            return false;
        }
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        Request(() =>
        {
            if (StandInServer.rooms.ContainsKey(name))
            {
                Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            var created = new Room(name, roomOptions);
            StandInServer.rooms[name] = created;
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (offline)
        {
            if (current != null)
            {
                Debug.LogError("offline room refused: already in a room");
                return false;
            }
            EnterOffline("offline room", null, true);
            return true;
        }
        if (!ReadyForRoom("JoinRandomRoom"))
        {
            return false;
        }
        Request(() =>
        {
            foreach (var r in StandInServer.rooms.Values)
            {
                if (r.IsVisible && r.IsOpen && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers))
                {
                    Enter(r, false);
                    return;
                }
            }
            Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline)
        {
            if (current != null)
            {
                Debug.LogError("offline room refused: already in a room");
                return false;
            }
            EnterOffline(roomName, null, true);
            return true;
        }
        if (!ReadyForRoom("JoinRoom"))
        {
            return false;
        }
        Request(() =>
        {
            Room r;
            if (!StandInServer.rooms.TryGetValue(roomName ?? "", out r))
            {
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
            }
            else if (!r.IsOpen)
            {
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32764, "Game closed" });
            }
            else if (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers)
            {
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32765, "Game full" });
            }
            else
            {
                Enter(r, false);
            }
        });
        return true;
    }

    static bool ReadyForRoom(string operation)
    {
        if (online && !busy && current == null)
        {
            return true;
        }
        Debug.LogError(operation + " refused: not connected, busy or in a room");
        return false;
    }

    static void Request(Action answer)
    {
        busy = true;
        Later(() =>
        {
            if (!online || !busy)
            {
                return;
            }
            busy = false;
            answer();
        });
    }

    static void EnterOffline(string roomName, RoomOptions options, bool created)
    {
        var r = new Room(roomName, options);
        local.ID = 1;
        r.players.Add(local);
        r.masterId = 1;
        current = r;
        if (created)
        {
            Send("OnCreatedRoom");
        }
        Send("OnJoinedRoom");
    }

    /// <summary>
    /// One above the highest ID in the room: with players 1 and 3 it gives 4, and an ID freed by a
    /// leaving player can come back; Photon numbers actors in join order and does not reuse a
    /// number in a room.
    /// </summary>
    static int NextId(Room r)
    {
        int id = 1;
        foreach (var p in r.players)
        {
            id = Math.Max(id, p.ID + 1);
        }
        return id;
    }

    static void Enter(Room r, bool created)
    {
        int id = NextId(r);
        local.ID = id;
        r.players.Add(local);
        if (created || r.players.Count == 1)
        {
            r.masterId = id;
        }
        current = r;
        lobby = lobbyPending = false;
        if (created)
        {
            Send("OnCreatedRoom");
        }
        Send("OnJoinedRoom");
    }

    static void LeaveServerRoom()
    {
        if (current == null)
        {
            return;
        }
        current.players.Remove(local);
        if (current.players.Count == 0)
        {
            StandInServer.rooms.Remove(current.Name);
        }
        else if (current.masterId == local.ID)
        {
            current.masterId = current.players[0].ID;
        }
        current = null;
        local.ID = 1;
    }

    public static bool LeaveRoom()
    {
        if (current == null)
        {
            Debug.LogWarning("leave refused: not in a room");
            return false;
        }
        if (offline)
        {
            current = null;
            Send("OnLeftRoom");
            return true;
        }
        LeaveServerRoom();
        Later(() => Send("OnLeftRoom"));
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            current = null;
            local.ID = 1;
            Send("OnDisconnectedFromPhoton");
            return;
        }
        if (!online && !connecting)
        {
            return;
        }
        online = connecting = busy = lobby = lobbyPending = false;
        LeaveServerRoom();
        Later(() => Send("OnDisconnectedFromPhoton"));
    }

    /// <summary>
    /// Only loads the scene on this client; PUN also pauses the message queue during the load and,
    /// with automaticallySyncScene, has other clients follow the master's scene.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public static void LoadLevel(int levelNumber)
    {
        SceneManager.LoadScene(levelNumber);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (current == null)
        {
            Debug.LogError("no room to spawn " + prefabName + " in");
            return null;
        }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("no resource named " + prefabName);
            return null;
        }
        var views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0)
        {
            Debug.LogError(prefabName + " has no PhotonView");
            return null;
        }
        // The clone copies the template's fields before any Awake runs, so instantiationData is readable in Awake.
        var saved = new (int, int, object[])[views.Length];
        for (int i = 0; i < views.Length; i++)
        {
            saved[i] = (views[i].viewID, views[i].ownerId, views[i].instantiationData);
            views[i].viewID = local.ID * 1000 + ++lastViewId;
            views[i].ownerId = local.ID;
            views[i].instantiationData = data;
        }
        try
        {
            // The object exists only on this client and gets no OnPhotonInstantiate message,
            // unlike PUN, which creates it on every client in the room and calls
            // OnPhotonInstantiate on its scripts.
            return UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < views.Length; i++)
            {
                (views[i].viewID, views[i].ownerId, views[i].instantiationData) = saved[i];
            }
        }
    }

    /// <summary>
    /// Any object is destroyed here, whoever owns it; PUN refuses objects that are neither this
    /// client's nor, on the master, scene objects, and removes them on other clients too.
    /// </summary>
    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null)
        {
            Debug.LogError("destroy: no view given");
            return;
        }
        UnityEngine.Object.Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
        {
            Debug.LogError("destroy: no object given");
            return;
        }
        UnityEngine.Object.Destroy(targetGo);
    }
}
