using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Kills of the local player in this life. In the zombie modes the best count is kept per
/// difficulty under the key DiffButton shows.
/// </summary>
public class KillCounterGui : MonoBehaviour
{
    [SerializeField]
    Text text;

    static KillCounterGui instance;
    static int kills;

    void Awake()
    {
        instance = this;
        if (!text)
        {
            text = GetComponent<Text>();
        }
        kills = 0;
        Refresh();
    }

    public static void Add()
    {
        kills++;
        if (GameModes.Breadinfection || GameModes.BreadinfectionParty)
        {
            string key = "infectonR" + PlayerPrefs.GetInt("biDifficult", 1);
            if (SaveSystem.GetInt(key) < kills)
            {
                SaveSystem.SetInt(key, kills);
            }
        }
        Refresh();
    }

    public static void Reset()
    {
        kills = 0;
        Refresh();
    }

    static void Refresh()
    {
        if (instance && instance.text)
        {
            instance.text.text = kills.ToString();
        }
    }
}
