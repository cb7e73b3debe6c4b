/*
 * Stores the chosen map id, switches Photon to offline mode and loads the "Western" scene.
 */
using UnityEngine;

public class MapButton : MonoBehaviour
{

    /// <summary>
    /// Saved under "CurrentMap" when pressed.
    /// </summary>
    public int id;

    public void Press()
    {
        PlayerPrefs.SetInt("CurrentMap", id);
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.LoadLevel("Western");
    }

}
