using UnityEngine;

/// <summary>
/// The zombie modes, read live from the mode MainScript stores (1 when none is saved).
/// </summary>
public static class GameModes
{
    public static bool Breadinfection
    {
        get { return PlayerPrefs.GetInt("Mode", 1) == 10; }
    }

    public static bool BreadinfectionParty
    {
        get { return PlayerPrefs.GetInt("Mode", 1) == 11; }
    }
}
