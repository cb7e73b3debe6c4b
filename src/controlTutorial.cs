/*
 * Hides the control tutorial until tap mode has been asked. Destroys it once it is finished or tap
 * mode is on.
 */
using UnityEngine;

public class controlTutorial : MonoBehaviour
{
    private void OnEnable() {
        if(PlayerPrefs.GetInt("AskedTapMode", 0) == 0)
        { gameObject.SetActive(false); return; }
        if (PlayerPrefs.GetInt("ctutorial", 0) == 1 || PlayerPrefs.GetInt("TapMode", 1) == 1)
            Destroy(gameObject);
    }
    public void Destoryer ()
    {
        Destroy(gameObject);
    }
}
