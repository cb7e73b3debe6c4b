using UnityEngine;

public class loadScene : MonoBehaviour {
    // Use this for initialization
    void Start()
    {
        // Loads through Photon as soon as this object starts.
        PhotonNetwork.LoadLevel("Western");
    }
}
