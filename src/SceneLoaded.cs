using UnityEngine;

public class SceneLoaded : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Skips the notification when PlayerNetwork.Instance is not set.
        if (PlayerNetwork.Instance)
        {
            PlayerNetwork.Instance.LoadedGame();
        }
    }
}
