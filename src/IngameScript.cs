using UnityEngine;

public class IngameScript : MonoBehaviour
{
    public static WeaponItems weaponItems;

    [SerializeField]
    Vector3[] spawnPoints;

    /// <summary>
    /// Read by IngameManager.Awake, which may run first, so the SpawnP markers are gathered on first
    /// use when the scene gives no points. They are sorted, so every client shuffles the same list.
    /// </summary>
    public Vector3[] SpawnPoints
    {
        get
        {
            if (spawnPoints == null || spawnPoints.Length == 0)
            {
                SpawnP[] markers = FindObjectsOfType<SpawnP>();
                spawnPoints = new Vector3[markers.Length];
                for (int i = 0; i < markers.Length; i++)
                {
                    spawnPoints[i] = markers[i].transform.position;
                }
                System.Array.Sort(spawnPoints, (a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.z.CompareTo(b.z));
            }
            return spawnPoints;
        }
        set
        {
            spawnPoints = value;
        }
    }

    void Awake()
    {
        weaponItems = Resources.Load("WeaponItems") as WeaponItems;
    }
}
