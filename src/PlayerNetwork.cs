using UnityEngine;

/// <summary>
/// Kept across scenes from the Lobby on. Counts the players of the room whose game scene has
/// loaded.
/// </summary>
public class PlayerNetwork : MonoBehaviour
{
    public static PlayerNetwork Instance;

    public int PlayersInGame;

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnJoinedRoom()
    {
        PlayersInGame = 0;
    }

    public void LoadedGame()
    {
        PhotonView view = GetComponent<PhotonView>();
        if (view && PhotonNetwork.room != null)
        {
            view.RPC("RPC_LoadedGameScene", PhotonTargets.All);
        }
        else
        {
            RPC_LoadedGameScene();
        }
    }

    [PunRPC]
    void RPC_LoadedGameScene()
    {
        PlayersInGame++;
    }
}
