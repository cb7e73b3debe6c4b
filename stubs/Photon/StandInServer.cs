// Stand-in for the Photon cloud: the host-facing room list of the in-process server that PhotonNetwork talks to online.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    public static class StandInServer
    {
        internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        public static bool Unreachable;

        public static Room AddRoom(string name, bool visible = true, bool open = true, int playerCount = 1, int maxPlayers = 0, Hashtable customProperties = null)
        {
            var r = new Room(name, null) { IsVisible = visible, IsOpen = open, MaxPlayers = maxPlayers };
            r.CustomProperties.Merge(customProperties);
            for (int i = 1; i <= playerCount; i++)
            {
                r.players.Add(new PhotonPlayer(i, "(1)Player" + i, false));
            }
            rooms[name] = r;
            return r;
        }

        public static PhotonPlayer AddPlayer(string nickName)
        {
            var player = new PhotonPlayer(NextId(current), nickName, false);
            current.players.Add(player);
            Send("OnPhotonPlayerConnected", player);
            return player;
        }

        public static void RemovePlayer(int id)
        {
            var r = current;
            var p = r == null ? null : r.players.Find(x => x.ID == id && !x.IsLocal);
            if (p == null)
            {
                return;
            }
            r.players.Remove(p);
            Send("OnPhotonPlayerDisconnected", p);
            if (r.masterId == id)
            {
                r.masterId = r.players[0].ID;
                Send("OnMasterClientSwitched", r.players[0]);
            }
        }

        public static void DropConnection()
        {
            if (!online)
            {
                return;
            }
            online = connecting = busy = lobby = lobbyPending = false;
            LeaveServerRoom();
            Send("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
            Send("OnDisconnectedFromPhoton");
        }

        internal static void Clear()
        {
            rooms.Clear();
            Unreachable = false;
        }
    }
}
