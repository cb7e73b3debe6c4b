/*
 * Shows and flips an on/off setting stored through SaveSystem under PlayerPrefname, and labels the
 * Text with Title plus an on or off word. A stored 1 means on. Toggle writes the new value, fires
 * OnEvent or OffEvent, and copies the "aim" key into ThirdPersonInput.onAim.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleGui : MonoBehaviour
{
    public Text text;
    public string Title;
    public string PlayerPrefname;
    [SerializeField] UnityEvent OnEvent;
    [SerializeField] UnityEvent OffEvent;

    public int DefaultValue = 1;

    void OnValidate()
    {
        // Finds the label in a child Text while editing if it was left unset.
        if (text == null)
        {
            text = GetComponentInChildren<Text>();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (SaveSystem.GetInt(PlayerPrefname, DefaultValue) == 1)
        {
            text.text = Title + ": 开";
        }
        else
        {
        text.text = Title + ": 关";
      }
    }

    public void Toggle()
    {

        // Only a stored 0 turns the setting on; any other value, 1 included, turns it off.
        if (SaveSystem.GetInt(PlayerPrefname, DefaultValue) == 0)
        {
            text.text = Title + ": 开";
            SaveSystem.SetInt(PlayerPrefname, 1);
            OnEvent.Invoke();
            if(PlayerPrefname == "aim")
                CoverShooter.ThirdPersonInput.onAim = true;
        }
        else
        {
            text.text = Title + ": 关";
            SaveSystem.SetInt(PlayerPrefname, 0);
            OffEvent.Invoke();
            if (PlayerPrefname == "aim")
                CoverShooter.ThirdPersonInput.onAim = false;
        }
    }
}
