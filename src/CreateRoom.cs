/*
 * Drives room creation over Photon and reports failures in the UI. The public button asks Photon
 * to join any random room. If that fails, the random-join callback creates a visible room with a
 * generated name. The private button creates a hidden room under the typed name. Every failure
 * path hides the connection object and shows the Failed text with a message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CreateRoom : MonoBehaviour
{
    /// <summary>
    /// The typed private room name is read from this Text through RoomName.
    /// </summary>
    [SerializeField]
    private Text _roomName;

    /// <summary>
    /// Deactivated on every failure path so the failure text is shown in its place.
    /// </summary>
    public GameObject connection;

    public Text Failed; // Failed Text

    private Text RoomName
    {
        get { return _roomName; }
    }

    public void OnEnable()
    {
        StartCoroutine(Example());
    }

    public void OnClick_CreateRoom()
    {
        // Takes no options: when no room can be joined, Photon calls OnPhotonRandomJoinFailed,
        // which creates a public room instead.
        PhotonNetwork.JoinRandomRoom();
    }

    public void OnClick_CreatePrivateRoom()
    {
        string roomName = RoomName.text;
        // Whitespace-only input counts as empty. Random.Range on ints excludes its upper bound, so
        // a generated name ends in 1 to 9999, for example the prefix plus 4821.
        if (roomName.Trim() == string.Empty)
        {
            roomName = "房间" + Random.Range(1, 10000);
        }

        RoomOptions options;

        // Both branches make the room hidden from the lobby list, so it can be joined only by its
        // exact name. The BreadinfectionParty branch also stores a difficulty read from
        // PlayerPrefs, which defaults to 1.
        if (GameModes.BreadinfectionParty)
        {
            Debug.LogError("Ezaz");
            Hashtable roomSettings = new Hashtable();
            roomSettings.Add("difficult", PlayerPrefs.GetInt("biDifficult", 1));
            roomSettings.Add("Mode", PlayerPrefs.GetInt("Mode", 1)); // 1 - на выживание, 2 - Сюрвайв
            roomSettings.Add("random", Random.Range(1, 10000));

            options = new RoomOptions() { IsVisible = false, IsOpen = true, MaxPlayers = 100, CustomRoomProperties = roomSettings };
        }
        else
        {
            Hashtable roomSettings = new Hashtable();
            roomSettings.Add("Mode", PlayerPrefs.GetInt("Mode", 1)); // 1 - на выживание, 2 - Сюрвайв
            roomSettings.Add("random", Random.Range(1, 10000));
            options = new RoomOptions() { IsVisible = false, IsOpen = true, MaxPlayers = 100, CustomRoomProperties = roomSettings };
        }

        // The name is uppercased before sending. A true result only means the request was sent; a
        // refusal from the server arrives later in OnPhotonCreateRoomFailed.
        if (PhotonNetwork.CreateRoom(roomName.ToUpper(), options, TypedLobby.Default))
        {
            print("create room successfully sent.");
        }
        else
        {
            print("create room failed to send");
            connection.SetActive(false);
            Failed.gameObject.SetActive(true);
            Failed.text = "创建房间发送失败";
        }
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMessage)
    {
        // Photon passes the error code at index 0 and the message at index 1; only the message is
        // shown.
        print("create room failed: " + codeAndMessage[1]);
        connection.SetActive(false);
        Failed.gameObject.SetActive(true);
        Failed.text = "创建房间失败: " + codeAndMessage[1];
    }

    //Произошла ошибка во время попытки соединения
    void OnConnectionFail(DisconnectCause cause)
    {
        // Shows the same message as OnFailedToConnectToPhoton; the cause is ignored.
        connection.SetActive(false);
        Failed.gameObject.SetActive(true);
        Failed.text = "连接失败!\n请检查您的网络连接!";
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        connection.SetActive(false);
        Failed.gameObject.SetActive(true);
        Failed.text = "连接失败!\n请检查您的网络连接!";
    }

    void OnPhotonRandomJoinFailed()
    {
        // Builds a visible room with a generated name and the stored Mode, without any difficulty
        // setting.
        string roomName = "房间" + Random.Range(1, 10000);

        Hashtable roomSettings = new Hashtable();
        roomSettings.Add("Mode", PlayerPrefs.GetInt("Mode", 1)); // 1 - на выживание, 2 - Сюрвайв
        roomSettings.Add("random", Random.Range(1, 10000));

        RoomOptions options = new RoomOptions() { IsVisible = true, IsOpen = true, MaxPlayers = 100, CustomRoomProperties = roomSettings }; //* Запускаем мероприятие, открытое для всех.

        if (PhotonNetwork.CreateRoom(roomName.ToUpper(), options, TypedLobby.Default))
        {
            print("create room successfully sent.");
        }
        else
        {
            print("create room failed to send");
            connection.SetActive(false);
            Failed.gameObject.SetActive(true);
            Failed.text = "创建房间发送失败";
        }
    }

    IEnumerator Example()
    {
        while (true)
        {
            yield return new WaitForSeconds(50);
        }
    }
}
