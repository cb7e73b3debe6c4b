using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kills and deaths per player id (Photon player id, or 3000+ for bots). Id -1 is the storm or
/// the victim itself and scores no kill.
/// </summary>
public class KillAndDeathCounter : MonoBehaviour
{
    public static KillAndDeathCounter instance;

    public Dictionary<int, int> Kills = new Dictionary<int, int>();
    public Dictionary<int, int> Deaths = new Dictionary<int, int>();

    void Awake()
    {
        instance = this;
    }

    public void AddKill(int id)
    {
        if (id != -1)
        {
            Count(Kills, id);
        }
    }

    public void AddDeath(int id)
    {
        Count(Deaths, id);
    }

    static void Count(Dictionary<int, int> counts, int id)
    {
        int n;
        counts.TryGetValue(id, out n);
        counts[id] = n + 1;
    }
}
