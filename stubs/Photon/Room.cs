// Stand-in for Photon PUN's Room, RoomOptions, TypedLobby, PhotonPlayer, DisconnectCause and SceneManagerHelper.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId = 1;

    internal Room(string name, RoomOptions options)
    {
        Name = name;
        if (options != null)
        {
            IsVisible = options.IsVisible;
            IsOpen = options.IsOpen;
            MaxPlayers = options.MaxPlayers;
            CustomProperties.Merge(options.CustomRoomProperties);
        }
    }

    public string Name { get; private set; }
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public int MaxPlayers { get; set; }
    public int PlayerCount => players.Count;
    public Hashtable CustomProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null)
            {
                CustomProperties.Remove(pair.Key);
            }
            else
            {
                CustomProperties[pair.Key] = pair.Value;
            }
        }
        PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }

    public override string ToString()
    {
        return $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers} players.";
    }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
}

public class TypedLobby
{
    /// <summary>
    /// This stub's TypedLobby has no Name or Type fields, unlike PUN's TypedLobby, which carries
    /// both and uses them to pick the lobby.
    /// </summary>
    public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonPlayer
{
    internal PhotonPlayer(int id, string nickName, bool isLocal)
    {
        ID = id;
        NickName = nickName;
        IsLocal = isLocal;
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsLocal { get; private set; }

    public static PhotonPlayer Find(int ID)
    {
        foreach (var player in PhotonNetwork.playerList)
        {
            if (player.ID == ID)
            {
                return player;
            }
        }
        return null;
    }

    public override string ToString()
    {
        return $"#{ID:00} '{NickName}'";
    }
}

/// <summary>
/// Only two causes are defined in this stub, while PUN's DisconnectCause has many more members.
/// </summary>
public enum DisconnectCause
{
    ExceptionOnConnect = 1023,
    DisconnectByServerTimeout = 1041
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
