using UnityEngine;

/// <summary>
/// Sits on the end screen that GuiManager.ShowEndScreen opens. When it opens it records a won
/// round (once) under the record key MainScript shows for the mode, and in the rocket ride the best
/// score. Online a win counts only when the room started with other players (isValidWin).
/// </summary>
public class EndScreenGui : MonoBehaviour
{
    bool recorded;

    void OnEnable()
    {
        int mode = PlayerPrefs.GetInt("Mode", 1);
        if (mode == 2)
        {
            RocketRideScript rocketRide = FindObjectOfType<RocketRideScript>();
            if (rocketRide && rocketRide.score > SaveSystem.GetInt("rocketrecord", 0))
            {
                SaveSystem.SetInt("rocketrecord", rocketRide.score);
            }
            return;
        }
        PlayerCounterGui playerCounterGui = FindObjectOfType<PlayerCounterGui>();
        if (recorded || !playerCounterGui || !playerCounterGui.win)
        {
            return;
        }
        if (!PhotonNetwork.offlineMode && !(IngameManager.instance && IngameManager.instance.isValidWin))
        {
            return;
        }
        recorded = true;
        string key = mode == 1 ? "offlinerecord" : mode == 5 ? "multirecord" : mode == 6 ? "playwfrecord" : null;
        if (key != null)
        {
            SaveSystem.SetInt(key, SaveSystem.GetInt(key, 0) + 1);
        }
    }
}
