/*
 * Stores and restores one map's editable state in PlayerPrefs under "SaveLevel" plus the
 * CurrentMap number, and only while Mode is 4. Save collects placed build pieces as ids, grid
 * cells and a quarter-turn index, the destroyed-part lists of MergeMesh objects, and the vehicles'
 * positions and angles as thousandths, then writes them as JSON. Load reads that JSON and replays
 * it in the same order. Start loads before setting Loaded, and Save does nothing until then, so a
 * pause or quit before loading cannot overwrite the stored level.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class LevelSaveSystem : MonoBehaviour
{
    /// <summary>
    /// n is the MergeMesh object's name, used to find it on load; d and c hold its Destroyed and
    /// DelayDestroy lists.
    /// </summary>
    [Serializable]
    public class House {
        public string n;
        public int[] d;
        public int[] c;
    }
    [Serializable]
    public class SaveClass {
        /// <summary>
        /// Flat int arrays serialise with JsonUtility; position arrays hold three ints per item in
        /// x, y, z order.
        /// </summary>
        public int[] buildIDs;
        public int[] buildvIDs;
        public int[] buildPoses;
        public int[] buildRotations;
        public House[] houses;
        public int[] VehiclePoses;
        public int[] VehiclesRotations;
        public Vector3 PlayerPos;
        public float PlayerRotations;
    }

    [SerializeField]
    private Transform[] Vehicles;
    /// <summary>
    /// The four yaw angles a build piece is snapped to; its saved rotation is an index into this
    /// array.
    /// </summary>
    float[] rns = { 0, 90, 180, 270 };
    public static LevelSaveSystem instance;
    bool Loaded = false;

    public void Save()
    {
        // With the default of 1, nothing is saved unless Mode has been set to 4.
        if (PlayerPrefs.GetInt("Mode", 1) == 4 && Loaded)
        {
            var BS = BuildSystem.instantiate;
            SaveClass saveClass = new SaveClass();
            var buildingS = FindObjectsOfType<BuildObjScript>();
            int[] toSave = new int[buildingS.Length];
            int counter = 0;
            for (int i = 0; i < buildingS.Length; i++)
            {
                if (!buildingS[i].noSave)
                {
                    // toSave collects the indices of saveable buildings, so only its first counter
                    // entries are valid.
                    toSave[counter++] = i;
                }
            }
            int[] buildIDs = new int[counter];
            int[] buildvIDs = new int[counter];
            int[] buildPoses = new int[counter * 3];
            int[] buildRotations = new int[counter];
            Vector3Int v;

            float min = Mathf.Infinity;
            int closestIndex = 0;
            Vector3 angles;
            for (int i = 0; i < counter; i++)
            {
                var t = buildingS[toSave[i]];
                buildIDs[i] = t.id;
                buildvIDs[i] = t.vID;

                // Positions are stored as grid cells; Load converts them back with fixed offsets,
                // so the grid size must stay matched to those.
                v = BS.PosToGrid(t.transform.position);
                buildPoses[i * 3] = v.x;
                buildPoses[i * 3 + 1] = v.y;
                buildPoses[i * 3 + 2] = v.z;

                min = Mathf.Infinity;
                closestIndex = 0;
                // Picks the allowed yaw nearest the piece's yaw, using DeltaAngle so wrap-around
                // counts; for a yaw of 100 the distances are 100, 10, 80 and 170, so index 1 is
                // stored and Load rebuilds 90 degrees. On a tie the earlier angle wins because the
                // test is strict.
                for (int j = 0; j < rns.Length; j++)
                {
                    float _r = rns[j];
                    angles = t.transform.eulerAngles;
                    float _dAngle = Mathf.Abs(Mathf.DeltaAngle(_r, angles.y));
                    if (_dAngle < min)
                    {
                        min = _dAngle;
                        closestIndex = j;
                    }
                }
                buildRotations[i] = closestIndex;
            }
            var merges = FindObjectsOfType<MergeMesh>();
            List<House> houses = new List<House>();
            House h;
            for (int i = 0; i < merges.Length; i++)
            {
                // Only MergeMesh objects with at least one destroyed part are written; the rest
                // keep their scene state on load.
                if (merges[i].Destroyed.Count > 0)
                {
                    h = new House();
                    h.n = merges[i].transform.name;
                    h.d = merges[i].Destroyed.ToArray();
                    h.c = merges[i].DelayDestroy.ToArray();
                    houses.Add(h);
                }
            }

            int[] VehiclePoses = new int[Vehicles.Length * 3];
            int[] VehiclesRotations = new int[Vehicles.Length * 3];
            for (int i = 0; i < Vehicles.Length; i++)
            {
                Transform t = Vehicles[i];
                // Values are kept as rounded thousandths, so 12.3456 is saved as 12346 and loads
                // as 12.346.
                VehiclePoses[i * 3 + 0] = Mathf.RoundToInt(t.position.x * 1000);
                VehiclePoses[i * 3 + 1] = Mathf.RoundToInt(t.position.y * 1000);
                VehiclePoses[i * 3 + 2] = Mathf.RoundToInt(t.position.z * 1000);
                VehiclesRotations[i * 3 + 0] = Mathf.RoundToInt(t.eulerAngles.x * 1000);
                VehiclesRotations[i * 3 + 1] = Mathf.RoundToInt(t.eulerAngles.y * 1000);
                VehiclesRotations[i * 3 + 2] = Mathf.RoundToInt(t.eulerAngles.z * 1000);
            }

            saveClass.buildIDs = buildIDs;
            saveClass.buildvIDs = buildvIDs;
            saveClass.buildPoses = buildPoses;
            saveClass.buildRotations = buildRotations;
            saveClass.houses = houses.ToArray();
            saveClass.VehiclePoses = VehiclePoses;
            saveClass.VehiclesRotations = VehiclesRotations;

            string json = JsonUtility.ToJson(saveClass);
            // Each map number has its own key, so this overwrites only the current map's record.
            PlayerPrefs.SetString("SaveLevel" + PlayerPrefs.GetInt("CurrentMap", 0), json);
        }
    }
    public void Load()
    {
        if (PlayerPrefs.GetInt("Mode", 1) == 4 && PlayerPrefs.HasKey("SaveLevel" + PlayerPrefs.GetInt("CurrentMap", 0)))
        {

            var BS = BuildSystem.instantiate;
            SaveClass saveClass = JsonUtility.FromJson<SaveClass>(PlayerPrefs.GetString("SaveLevel" + PlayerPrefs.GetInt("CurrentMap", 0)));
            for (int i = 0; i < saveClass.buildIDs.Length; i++)
            {
                var s = BS.GridToPos(new Vector3Int(saveClass.buildPoses[i*3], saveClass.buildPoses[i*3+1], saveClass.buildPoses[i*3+2]));
                // These fixed offsets take the cell's corner back to its centre, where the piece
                // stood (less most of the preview's HeightOffset).
                s.x -= 2.5f;
                s.y -= 1.7f;
                s.z -= 2.5f;
                // Pieces are respawned from the stored id, variant id, cell and quarter-turn
                // index.
                BS.SpawnObject(saveClass.buildIDs[i], 0, saveClass.buildvIDs[i], s, Quaternion.Euler(0, saveClass.buildRotations[i] * 90, 0));
            }
            var merges = FindObjectsOfType<MergeMesh>();
            // Each saved house goes to the first MergeMesh with the same name; a name with no
            // match is skipped.
            foreach (House h in saveClass.houses)
            {
                for (int i = 0; i < merges.Length; i++)
                {
                    if (merges[i].transform.name == h.n)
                    {
                        merges[i].Load(h.c, h.d);
                        break;
                    }
                }
            }
            
            for (int i = 0; i < Vehicles.Length; i++)
            {
                // Dividing by 1000f undoes the scaling Save applied.
                Vehicles[i].position = new Vector3(saveClass.VehiclePoses[i * 3] / 1000f, saveClass.VehiclePoses[i * 3 + 1] / 1000f, saveClass.VehiclePoses[i * 3 + 2] / 1000f);
                Vehicles[i].eulerAngles = new Vector3(saveClass.VehiclesRotations[i * 3] / 1000f, saveClass.VehiclesRotations[i * 3 + 1] / 1000f, saveClass.VehiclesRotations[i * 3 + 2] / 1000f);
            }
        }
    }

    IEnumerator Wait()
    {
        print(Time.time);
        yield return new WaitForSeconds(0.3f);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Saving on pause as well as on quit keeps progress if the app is suspended and never
        // resumed.
        if (pauseStatus)
        {
            Save();
        }
    }
    private void OnApplicationQuit()
    {
        Save();
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Load runs before Loaded is set, so restored pieces are in place before any save can
        // happen.
        Load();
        Loaded = true;
    }

}
