/*
 * Spawns offline bots and culls their visibility. Awake2 must be called with the local player. It
 * destroys this object outside Photon offline mode; otherwise it spawns a batch of bots sized by
 * the saved mode. Each bot is created through PhotonNetwork.Instantiate with an eight-slot data
 * array. Update then shows or hides each minimap enemy by its distance and line of sight from the
 * main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SpawnEnemies : MonoBehaviour
{
    private string[] EnemyPrefabs = { "Enemy0", "Enemy1", "Enemy2", "Enemy3", "Enemy4", "Enemy5", "Enemy6" };
    public float SpawnDistance = 5f;
    /// <summary>
    /// Starts far from the origin, so points near the origin pass the SpawnDistance check in
    /// RandomPoint.
    /// </summary>
    private Vector3 myPlayerPos = new Vector3(10000, 0, 0);
    public Transform MyPlayer;
    public float range = 10f;
    public MiniMapScript miniMapScript;
    public Transform mainCamera;
    public List<CoverShooter.CharacterMotor> enemiesCM = new List<CoverShooter.CharacterMotor>();
    private PlayerCounterGui playerCounterGui;
    private static SpawnEnemies instance;
    public Transform SpawnHelper;
    NavMeshPath path;

    [SerializeField] ClothItems clothItems;
    IngameScript iss;
    /// <summary>
    /// Each spawn increments this before use, so the first bot gets ID 3001.
    /// </summary>
    private int botCounter = 3000;

    /// <summary>
    /// Tries up to 1000 random points within range of center and snaps each to the NavMesh within
    /// 200 units. It accepts the first point that is farther than SpawnDistance from myPlayerPos,
    /// above y = -5, and has a complete path to SpawnHelper. Otherwise it returns false with a zero
    /// result. The path object is created in Awake2.
    /// </summary>
    public bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < 1000; i++)
        {
            Vector3 randomPoint = center + Random.insideUnitSphere * range;
            NavMeshHit hit;

            if (NavMesh.SamplePosition(randomPoint, out hit, 200.0f, NavMesh.AllAreas))
            {
                if (Vector3.Distance(myPlayerPos, hit.position) > SpawnDistance)
                {
                    if (hit.position.y > -5)
                    {

                          if ( NavMesh.CalculatePath(hit.position, SpawnHelper.position, NavMesh.AllAreas, path)&& path.status == NavMeshPathStatus.PathComplete)
                        {
                            result = hit.position + Vector3.up * 0.1f;
                            return true;
                        }
                    }
                }
            }
        }

        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// The success flag is ignored, so a failed search yields Vector3.zero.
    /// </summary>
    public Vector3 GetRandomPoint()
    {
        Vector3 v;
        RandomPoint(transform.position, 1000, out v);
        return v;
    }

    public void SpawnEnemy(object[] objs)
    {
        int team = (int)objs[4];
        bool sideSet = (bool)objs[5];
        int index = (int)objs[6];
        // Counts down from the last spawn point by team and wraps into range. With 4 points, team
        // 2 gives 1, and team 5 gives -2, which wraps to 2.
        int sp = (iss.SpawnPoints.Length - 1 - team);
        while (sp < 0)
        {
            sp += iss.SpawnPoints.Length;
        }
        while (sp >= iss.SpawnPoints.Length)
        {
            sp -= iss.SpawnPoints.Length;
        }
        Vector3 selectedSpawn = iss.SpawnPoints[sp];

        // Turns the spawned bot to face the vertical axis through the origin, at its own height.
        Vector3 direction = new Vector3(0, selectedSpawn.y, 0) - selectedSpawn;
        Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);

        GameObject g = PhotonNetwork.Instantiate(EnemyPrefabs[index], selectedSpawn, rotation, 0, objs);
        g.SetActive(true);
        if (sideSet)
            g.GetComponent<CoverShooter.Actor>().Side = team;

    }

    /// <summary>
    /// Once per second, spawns one more team-0 bot while fewer than 30 are counted, then restarts
    /// itself.
    /// </summary>
    IEnumerator InfinitySpawn()
    {
        if (playerCounterGui.counts.Count < 30)
        {
            int enemy = Random.Range(0, 7);
            object[] dat = { enemy + 1, 0, Random.Range(0, clothItems.HorseModels.Length), Random.Range(0, clothItems.CharacterSkins[enemy].skinDats.Length), 0, false, enemy, botCounter += 1 };
            SpawnEnemy(dat);
        }

        yield return new WaitForSeconds(1);
        StartCoroutine(InfinitySpawn());
    }

    public void Awake2(Transform MyPlayer_)
    {
        iss = FindObjectOfType<IngameScript>();
        path = new NavMeshPath();
        MyPlayer = MyPlayer_;
        if (!PhotonNetwork.offlineMode)
        {

            Destroy(this.gameObject);
            return;
        }

        mainCamera = Camera.main.transform;
        IngameManager.AiTarget = IngameManager.instance.MapCenter;

        playerCounterGui = FindObjectOfType<PlayerCounterGui>();

       
       

        // Mode 0 spawns the saved enemy count (default 10) using the saved AI-versus-AI flag. Mode
        // 1 spawns 15 with the flag set. Team i + 2 gives each bot its own side.
        int mode = PlayerPrefs.GetInt("Mode", 1);

        if (mode==0)
        {
            bool dusmansavas1 = PlayerPrefs.GetInt("aivsai", 1) == 1;
            for (int i = 0; i < PlayerPrefs.GetInt("numofenemies", 10); i++)
            {
                int enemy = Random.Range(0, 7);
                object[] dat = { enemy + 1, 0, Random.Range(0, clothItems.HorseModels.Length), Random.Range(0, clothItems.CharacterSkins[enemy].skinDats.Length), i + 2, dusmansavas1, enemy, botCounter += 1 };
                SpawnEnemy(dat);
            }
        }else if (mode==1)
        {
            bool dusmansavas1 = true;
            for (int i = 0; i < 15; i++)
            {
                int enemy = Random.Range(0, 7);
                object[] dat = { enemy + 1, 0, Random.Range(0, clothItems.HorseModels.Length), Random.Range(0, clothItems.CharacterSkins[enemy].skinDats.Length), i + 2, dusmansavas1, enemy, botCounter += 1 };
                SpawnEnemy(dat);
            }
        }

     
        


    }

    float late;
    float distance;
    Transform enemy;
    Vector3 epos;
    private void Update()
    {
        // Limits the visibility checks to once every 0.1 seconds.
        if (late > Time.time)
            return;

        late = Time.time + 0.1f;

        // Pairs enemiesCM with miniMapScript.enemies by index. Enemies within 30 units are shown.
        // Farther ones are shown only when a camera ray toward a point one unit above them first
        // hits something under their root. They are left unchanged when the ray hits nothing.
        for (int i = 0; i < miniMapScript.enemies.Count; i++)
        {
            enemy = miniMapScript.enemies[i];
            epos = enemy.position;
            epos.y += 1;
            Vector3 direction = epos - mainCamera.position;
            distance = Vector3.Distance(epos, mainCamera.position);
            if (distance < 30)
            {
                enemiesCM[i].Show();
            }
            else
            {
                RaycastHit hit;
                if (Physics.Raycast(mainCamera.position, direction, out hit, distance))
                {
                    if (hit.transform.root == enemy)
                    {
                        enemiesCM[i].Show();
                    }
                    else
                    {
                        enemiesCM[i].Hide();
                    }
                }
            }
        }
    }
}
