using UnityEngine;

public class InputSettings : MonoBehaviour
{
    public static InputSettings instantiate;

    void Awake()
    {
        instantiate = this;
    }

    /// <summary>
    /// Saves the tap mode (1 on, 0 off) and that the player was asked; controlTutorial reads both.
    /// </summary>
    public void SetTapMode(bool tapMode)
    {
        PlayerPrefs.SetInt("TapMode", tapMode ? 1 : 0);
        PlayerPrefs.SetInt("AskedTapMode", 1);
        PlayerPrefs.Save();
    }
}
