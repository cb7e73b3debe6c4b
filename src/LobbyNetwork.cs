using UnityEngine;

/// <summary>
/// Connects the Lobby scene to Photon. With AutoConnect it joins a random room once in the lobby,
/// the way the room button does.
/// </summary>
public class LobbyNetwork : MonoBehaviour
{
    public static bool AutoConnect;

    private bool joining;

    void Start()
    {
        PhotonNetwork.playerName = "(" + MoneyPanelScript.GetLevel() + ")" + PlayerPrefs.GetString("yourname", "Player");
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(Application.version);
        }
    }

    // PUN sends OnJoinedLobby when it joins the lobby by itself, else OnConnectedToMaster.
    void OnConnectedToMaster()
    {
        JoinRandom();
    }

    void OnJoinedLobby()
    {
        JoinRandom();
    }

    void JoinRandom()
    {
        if (AutoConnect && !joining)
        {
            CreateRoom createRoom = FindObjectOfType<CreateRoom>();
            if (createRoom)
            {
                joining = true;
                createRoom.OnClick_CreateRoom();
            }
        }
    }
}
