using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The room screen's player list (CurrentRoomCanvas.TransformPLG). Joining a room shows the room
/// screen; the list keeps one row per player of the room, named without the "(level)" prefix.
/// </summary>
public class PlayerLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private GameObject roomScreen;

    [SerializeField]
    private GameObject playerRow;

    void OnJoinedRoom()
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            AddRow(player);
        }
        roomScreen.SetActive(true);
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        AddRow(player);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Transform row = transform.Find(player.ID.ToString());
        if (row)
        {
            Destroy(row.gameObject);
        }
    }

    private void AddRow(PhotonPlayer player)
    {
        GameObject row = Instantiate(playerRow, transform);
        row.name = player.ID.ToString();
        row.GetComponentInChildren<Text>().text = player.NickName.Substring(player.NickName.IndexOf(")") + 1);
    }
}
