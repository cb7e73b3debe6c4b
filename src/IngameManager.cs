/*
 * Runs a match scene. Awake reads the map bounds from a marker object, picks online or offline
 * Photon play from the saved mode, seeds Random from a shared room value and shuffles the spawn
 * points. Start then picks the game mode, sets up the shrinking storm cylinder and starts
 * coroutines that spawn the local player and, on the master client, weapons and pickups. Room
 * custom properties "startTime", "sw" and "GameTime" flow through
 * OnPhotonCustomRoomPropertiesChanged into fields. Once StartTime is nonzero, Update works out the
 * remaining time from the server clock and resizes the storm. The static storm checks and the
 * spawn-point searches read the static instance, StormOrigin and CylinderSize. After the local
 * player dies, the kill-cam methods move the camera between living characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using ExitGames.Client.Photon;
using CoverShooter;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

public class IngameManager : MonoBehaviour
{
    public float TilingX = 450;
    /// <summary>
    /// Scales the storm radius (CylinderSize / 2) in every inside-or-outside storm test. With 0.99
    /// and a 1000-wide cylinder, the limit is 495 units instead of 500.
    /// </summary>
    public float RadiusFix = 0.99f;
    public ThirdPersonCamera Camera;
    public Text TimeText;
    public Transform Plane;
    /// <summary>
    /// Static copy of stromImage, set only in the battle royale branch of Start, so that the static
    /// StormImageState can toggle it.
    /// </summary>
    private static GameObject StromImage;
    /// <summary>
    /// Assigned in Awake; the static isOnStorm reads RadiusFix through it.
    /// </summary>
    public static IngameManager instance;
    [SerializeField] GameObject stromImage;
    [HideInInspector]
    public List<Transform> PickUpWeapons = new List<Transform>();
    public Dictionary<int, Material> PickUpWeaponMats = new Dictionary<int, Material>();
    /// <summary>
    /// Filled in OnPhotonPlayerDisconnected with the server timestamp at which a player who had not
    /// jumped left.
    /// </summary>
    public Dictionary<int, int> DeathTimes = new Dictionary<int, int>();
    public List<int> DeathCount = new List<int>();
    public Dictionary<int, Transform> CharacterOwners = new Dictionary<int, Transform>();
    public List<Transform> closedDoors = new List<Transform>();
    public List<CharacterMotor> TeamMate = new List<CharacterMotor>();
    /// <summary>
    /// Storm centre with y forced to 0, so distance tests against it measure only horizontal
    /// distance when the tested point is flattened too.
    /// </summary>
    public static Vector3 StormOrigin;
    public static bool isBattleRoyale;
    public bool DebugMode;
    public bool isLobby;
    public Transform MapCenter;
    public Transform StormCylinder;
    bool cb;
    /// <summary>
    /// Current storm diameter in world units. Start sets it to 999999 first, so in modes without a
    /// storm no point counts as outside.
    /// </summary>
    public static float CylinderSize;
    /// <summary>
    /// Starting diameter, taken from the cylinder's x scale; Update multiplies it by the shrink
    /// factor.
    /// </summary>
    float CylinderFullSize;
    Vector3 CylinderScale;
    [SerializeField]
    Transform MapBound;
    /// <summary>
    /// Order is [0] min x, [1] max x, [2] min z, [3] max z, computed in Awake from MapBound's
    /// centre and scale.
    /// </summary>
    public float[] MapBounds = new float[4];
    /// <summary>
    /// Remaining match seconds; fullTime holds the total that Update counts down from.
    /// </summary>
    public float GameTime;
    public float fullTime;

    public int reviveEmoji = 48;

    public GameObject[] ShowWhenJump;
    [SerializeField]
    GameObject JumpButton;
    PhotonView photonView;
    /// <summary>
    /// Server timestamp captured by SetProperies and offered to the room; the public StartTime
    /// below is the value Update uses.
    /// </summary>
    int startTime;
    public static Transform myPlayer;
    public List<CharacterMotor> CharacterMotors = new List<CharacterMotor>();
    public List<Transform> CharacterAim = new List<Transform>();
    public List<int> PlayerIDs = new List<int>();
    /// <summary>
    /// Player IDs listed here are skipped when a disconnecting player is removed from the counter.
    /// </summary>
    public List<int> Jumped = new List<int>();
    [SerializeField]
    Vector3[] WeaponRandomPos;
    private CharacterMotor KillCamCharacter;
    public bool GameEnded;
    private Vector3 CamOriginPos;
    public Transform pivot;
    public static Transform AiTarget;
    public ClothItems clothItems;
    public GameObject ParachuteModelPrefab;
    public Terrain terrain;
    IngameScript iss;
    bool inOnline;
    public Transform SpawnHelper;
    /// <summary>
    /// One NavMeshPath, created in Awake and reused by RandomPoint and GetRandomWeaponPos for their
    /// reachability checks.
    /// </summary>
    NavMeshPath path;
    /// <summary>
    /// Set once the "sw" room property is seen; it stops SpawnWeapons from spawning again.
    /// </summary>
    bool spawnedWeapons;
    /// <summary>
    /// Winner name held by ShowWinner until the kill cam turns on; empty means no winner yet.
    /// </summary>
    string winner = string.Empty;

    [SerializeField]
    Vector3[] WeaponSpawnPoints;
    public List<Transform> CharactersforAim = new List<Transform>();
    public SpawnEnemies spawnEnemies;

    [SerializeField]
    GameObject KillCamDisp;
    [SerializeField]
    AutoCam VehicleAutoCamera;
    public GameObject FallingTrail;
    public AudioSource ambient;
    public GameObject WinGong;
    /// <summary>
    /// Clamps pos into MapBounds on x and z and returns true if any axis was moved; y is left as it
    /// is. Example: with x bounds 0..500 and pos.x = 520, pos.x becomes 500 and the result is true.
    /// </summary>
    public bool CheckBound(ref Vector3 pos)
    {
        cb = false;
        if (MapBounds[0] > pos.x)
        {
            pos.x = MapBounds[0];
            cb = true;
        }
        else if(MapBounds[1] < pos.x)
        {
            pos.x = MapBounds[1];
            cb = true;
        }
        if(MapBounds[2] > pos.z)
        {
            pos.z = MapBounds[2];
            cb = true;
        }
        else if(MapBounds[3] < pos.z)
        {
            pos.z = MapBounds[3];
            cb = true;
        }
        return cb;
    }
    /// <summary>
    /// Only reports whether pos lies outside the bounds on x or z, without changing it.
    /// </summary>
    public bool CheckBound(Vector3 pos)
    {
        if (MapBounds[0] > pos.x)
        {
            return true;
        }
        else if (MapBounds[1] < pos.x)
        {
            return true;
        }
        if (MapBounds[2] > pos.z)
        {
            return true;
        }
        else if (MapBounds[3] < pos.z)
        {
            return true;
        }
        return false;
    }
    public GameObject HouseKit;
    public Emojitems emojitems;
    public AnimationClip EmptyEmoji;
    public int EmojiState;
    void Awake()
    {
        Input.simulateMouseWithTouches = true;
        instance = this;
        // In the lobby, disabling the component stops Unity from calling Update. The jump-time UI
        // is shown and all match setup is skipped.
        if (isLobby)
        {
            enabled = false;
            inOnline = true;
            ShowWhenJumped();
            return;
        }
        // MapBound is a box whose centre and scale give the play area; position x 250 with scale x
        // 500 gives 0..500. It is destroyed once read.
        MapBounds[0] = MapBound.position.x - MapBound.localScale.x / 2;
        MapBounds[1] = MapBound.position.x + MapBound.localScale.x / 2;
        MapBounds[2] = MapBound.position.z - MapBound.localScale.z / 2;
        MapBounds[3] = MapBound.position.z + MapBound.localScale.z / 2;
        Destroy(MapBound.gameObject);
        spawnEnemies = FindObjectOfType<SpawnEnemies>();
        path = new NavMeshPath();
        CamOriginPos = Camera.transform.position;
        // Modes 5 to 8 and BreadinfectionParty play online. Every other mode disconnects and
        // creates an offline room, so PhotonNetwork.Instantiate and the room calls still work
        // locally.
        if (PlayerPrefs.GetInt("Mode", 1) == 5 || PlayerPrefs.GetInt("Mode", 1) == 6 || PlayerPrefs.GetInt("Mode", 1) == 7 || PlayerPrefs.GetInt("Mode", 1) == 8 || GameModes.BreadinfectionParty)
        {
            inOnline = true;
            PhotonNetwork.offlineMode = false;
        }
        else
        {
            inOnline = false;
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("fde");
        }
        if (!PhotonNetwork.offlineMode)
        {
            // Online play needs PlayerNetwork.Instance; without it the scene returns to the lobby
            // and the return skips the rest of Awake.
            if (!PlayerNetwork.Instance)
            {
                SceneManager.LoadScene("Lobby");
                return;
            }
        }
        if (!PhotonNetwork.offlineMode)
        {
            StartCoroutine(SetProperies());
            var roomProperties = PhotonNetwork.room.CustomProperties;
            // Every client seeds Random with the same "random" value, so the two Range calls give
            // the same map centre everywhere. The integer Range(-100, 100) moves the centre by
            // -100..99 around 250 on each axis.
            if (roomProperties.ContainsKey("random"))
            {
                Debug.LogError("Van Random He");
                RandomNum = (int)roomProperties["random"];
                UnityEngine.Random.InitState(RandomNum);
                MapCenter.position = new Vector3(250 + UnityEngine.Random.Range(-100, 100), 1.22f, 250 + UnityEngine.Random.Range(-100, 100));
                if (StormCylinder)
                {
                    StormCylinder.position = MapCenter.position;
                    StormOrigin = StormCylinder.position;
                    StormOrigin.y = 0;
                }
            }
            Debug.LogError(PhotonNetwork.room + ", " + PhotonNetwork.offlineMode);
        }
        else
        {
            // Offline, the start time is set at once, so Update's storm timer runs without a room
            // property round trip. Online without a "random" key, RandomNum keeps whatever value
            // it already holds.
            StartTime = PhotonNetwork.ServerTimestamp;
            RandomNum = UnityEngine.Random.Range(1, 10000);
        }
        // Reseeding restarts the sequence, so the shuffle below depends only on RandomNum and not
        // on the map-centre draws above.
        UnityEngine.Random.InitState(RandomNum);
        iss = GetComponent<IngameScript>();
        Vector3[] points = iss.SpawnPoints;
        int count = points.Length;
        int spawnIdx = 0;
        bool[] used = new bool[count];
        Vector3[] spawns = new Vector3[count];
        // Shuffle: each pass draws an index and walks forward, with wraparound, to the first
        // unused one, so the result is a permutation of points. Example: count 4, used {1, 2},
        // draw 1, then 1 and 2 are taken and 3 is chosen. The loop assumes at least one spawn
        // point.
        while (true)
        {
            int idx = UnityEngine.Random.Range(0, count);
            for (int offset = 0; offset < count; offset++)
            {
                if (!used[(idx + offset) % count])
                {
                    idx = (idx + offset) % count;
                    break;
                }
            }
            used[idx] = true;
            spawns[spawnIdx] = points[idx];
            spawnIdx++;
            if (spawnIdx == count)
            {
                break;
            }
        }
        // Because the order comes from the shared seed, SpawnPlayerToMontain(false) maps a player
        // ID to the same point on every client.
        iss.SpawnPoints = spawns;
        spawnEnemies.Awake2(myPlayer);
    }
    /// <summary>
    /// Puts the camera back in player mode, instantiates the networked player prefab for the saved
    /// Character with cosmetics as instantiation data, hides the jump-time UI and shows the Jump
    /// button.
    /// </summary>
    void SpawnPlayer(Vector3 pos, Quaternion rotation)
    {
        PlayerCamera();
        float waitTime = UnityEngine.Random.Range(0f, 5f);
        // Instantiation data is these four saved values in this order. Per-character keys append
        // the Character index, so Character 2 reads Hat2 and Skin2.
        object[] objects = new object[] { SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character", 0)), SaveSystem.GetInt("ChainS"), SaveSystem.GetInt("HorseSkin"), SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character", 0)) };
        if (!DebugMode)
        {
            myPlayer = PhotonNetwork.Instantiate("Player" + SaveSystem.GetInt("Character", 0), pos, rotation, 0, objects).transform;
        }
        else
        {
            // In debug mode the player appears at a random navmesh point near this object instead,
            // and the jump is pressed at once.
            myPlayer = PhotonNetwork.Instantiate("Player" + SaveSystem.GetInt("Character", 0), GetRandomPoint(), rotation, 0, objects).transform;
            JumpBtnPress();
        }
        for (int i = 0; i < ShowWhenJump.Length; i++)
        {
            if (ShowWhenJump[i] != null)
            {
                ShowWhenJump[i].SetActive(false);
            }
        }
        JumpButton.SetActive(true);
    }
    public void ShowWhenJumped()
    {
        for (int i = 0; i < ShowWhenJump.Length; i++)
        {
            if (ShowWhenJump[i] != null)
            {
                ShowWhenJump[i].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Outside debug mode, with a live player, kicks the player's HorseScript forward using the
    /// camera's vertical angle and force 2000. Otherwise it only shows the jump-time UI.
    /// </summary>
    public void JumpBtnPress()
    {
        JumpButton.SetActive(false);
        if (!DebugMode && myPlayer)
        {
            myPlayer.GetComponent<CharacterMotor>().HorseScript.Kick(myPlayer.transform.forward, Camera.Vertical, 2000);
        }
        else
        {
            ShowWhenJumped();
        }
    }
    /// <summary>
    /// Does nothing while a target is already set. It prefers the killer if that character is alive
    /// and not the local player, and otherwise takes the first living other character. It then
    /// points the camera, shows the name, restarts AliveCheck, switches the health GUI and plays
    /// any stored winner.
    /// </summary>
    public void KillCamOn()
    {
        if (KillCamCharacter != null)
        {
            return;
        }
        // killerID -1 means no known killer, and the search falls through to the fallback loop.
        int ki = myPlayer.GetComponent<CharacterHealth>().killerID;
        if (ki != -1)
        {
            foreach (CharacterMotor cm in CharacterMotors)
            {
                if (cm.GetMyID() == ki)
                {
                    if (cm.IsAlive && cm.GetMyID() != PhotonNetwork.player.ID)
                    {
                        KillCamCharacter = cm;
                    }
                    // Stops at the matching ID even when that killer is dead; the next block then
                    // picks someone else.
                    break;
                }
            }
        }
        if (!KillCamCharacter)
        {
            foreach (CharacterMotor cm in CharacterMotors)
            {
                if (cm.IsAlive && cm.GetMyID() != PhotonNetwork.player.ID)
                {
                    KillCamCharacter = cm;
                    break;
                }
            }
        }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            Camera.isKillCam = true;
            KillCamDisp.SetActive(true);
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.PlayerName;
            // Stopping the previous coroutine keeps only one AliveCheck running.
            if (aliveCheck != null)
            {
                StopCoroutine(aliveCheck);
            }
            aliveCheck = StartCoroutine(AliveCheck());
            HealthGui.characterHealth = KillCamCharacter.GetComponent<CharacterHealth>();
            EndScreenGui esg = FindObjectOfType<EndScreenGui>();
            if (esg)
            {
                esg.GetComponent<Animator>().enabled = true;
            }
            // A winner that ShowWinner stored while the kill cam was off is announced now.
            if (winner != string.Empty)
            {
                Instantiate(WinGong);
                GuiManager.instance.ShowWinner(winner);
            }
        }
    }

    public void KillCamOff()
    {
        // Clearing KillCamCharacter lets the next KillCamOn search for a target again.
        if (Camera.isKillCam)
        {
            KillCamDisp.SetActive(false);
            KillCamCharacter = null;
            Camera.isKillCam = false;
        }
    }

    /// <summary>
    /// Every 3 seconds it counts living characters. With none left it shows the end screen and
    /// stops; otherwise it calls KillCamOn, which does nothing while a target is already held.
    /// </summary>
    IEnumerator GameEndCounter()
    {
        Debug.LogError("###GameEndCounter####");
        int aliveCount = 0;
        while (true)
        {
            aliveCount = 0;
            for (int i = 0; i < CharacterMotors.Count; i++)
            {
                if (CharacterMotors[i].IsAlive)
                {
                    aliveCount++;
                }
            }
            if (aliveCount < 1)
            {
                GuiManager.instance.ShowEndScreen();
                break;
            }
            KillCamOn();
            yield return new WaitForSeconds(3);
        }
    }

    Coroutine aliveCheck;
    /// <summary>
    /// Loops until stopped. Every 3 seconds it moves to the next living character if the current
    /// target has died.
    /// </summary>
    IEnumerator AliveCheck()
    {
        while(true)
        {
            yield return new WaitForSeconds(3);
            if (KillCamCharacter && !KillCamCharacter.IsAlive)
            {
                NextCam();
            }
        }
    }

    /// <summary>
    /// Steps forward through CharacterMotors with wraparound, skipping the current target. With no
    /// current target idx is -1, so the search runs from index 0 to the last.
    /// </summary>
    public void NextCam()
    {
        int idx = -1;
        for (int i = 0; i < CharacterMotors.Count; i++)
        {
            if (CharacterMotors[i] == KillCamCharacter)
            {
                idx = i;
                break;
            }
        }
        KillCamCharacter = null;
        // Example: Count 4 with the current target at 2, so i = 1..3 tries 3, then 4 - 4 = 0, then
        // 1. If no one else is alive, KillCamCharacter stays null while the camera and label keep
        // their old target.
        for (int i = 1; i < CharacterMotors.Count + (idx < 0 ? 1 : 0); i++)
        {
            int idx2 = idx + i;
            if (idx2 > CharacterMotors.Count - 1) idx2 -= CharacterMotors.Count;
            if (CharacterMotors[idx2].IsAlive)
            {
                KillCamCharacter = CharacterMotors[idx2];
                break;
            }
        }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            HealthGui.characterHealth = KillCamCharacter.GetComponent<CharacterHealth>();
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.PlayerName;
        }
    }

    /// <summary>
    /// Mirror of NextCam, stepping backwards. From idx -1 the first index tried wraps to Count - 1.
    /// </summary>
    public void PrevCam()
    {
        int idx = -1;
        for (int i = 0; i < CharacterMotors.Count; i++)
        {
            if (CharacterMotors[i] == KillCamCharacter)
            {
                idx = i;
                break;
            }
        }
        KillCamCharacter = null;
        // Example: Count 4 with the current target at 2 tries 1, 0, then 3. From idx -1, i starts
        // at 0 and tries 3, 2, 1, 0.
        for (int i = idx < 0 ? 0 : 1; i < CharacterMotors.Count; i++)
        {
            int idx2 = idx - i;
            if (idx2 < 0) idx2 += CharacterMotors.Count;
            if (CharacterMotors[idx2].IsAlive)
            {
                KillCamCharacter = CharacterMotors[idx2];
                break;
            }
        }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            HealthGui.characterHealth = KillCamCharacter.GetComponent<CharacterHealth>();
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.PlayerName;
        }
    }


    /// <summary>
    /// Switches to the vehicle rig. The auto camera turns on, the third-person camera turns off and
    /// is parented to the rig's first child at FOV 60, the vehicle scene controller is enabled and
    /// the target is set to the entered vehicle.
    /// </summary>
    public void VehicleCamera()
    {
        VehicleAutoCamera.gameObject.SetActive(true);
        Camera.enabled = false;
        Camera.transform.SetParent(VehicleAutoCamera.transform.GetChild(0));
        Camera.GetComponent<Camera>().fieldOfView = 60;
        GetComponent<MSSceneControllerFree>().enabled = true;
        VehicleAutoCamera.Target = VehicleEnter.EnterableVehicle.transform;
        VehicleAutoCamera.gameObject.SetActive(true);
        StartCoroutine(VWait());
    }

    /// <summary>
    /// Applies the local camera pose 0.1 seconds after the rig is activated, 4 units back and
    /// pitched 7.4 degrees.
    /// </summary>
    IEnumerator VWait()
    {
        yield return new WaitForSeconds(0.1f);
        Camera.transform.localPosition = new Vector3(0, 0, -4);
        Camera.transform.localRotation = Quaternion.Euler(7.4f, 0, 0);
    }

    /// <summary>
    /// Undoes VehicleCamera by unparenting the camera, re-enabling it and turning off the rig and
    /// controller; SpawnPlayer calls it on every spawn.
    /// </summary>
    public void PlayerCamera()
    {
        Camera.transform.SetParent(null);
        Camera.enabled = true;
        VehicleAutoCamera.gameObject.SetActive(false);
        GetComponent<MSSceneControllerFree>().enabled = false;
    }
    IEnumerator SpawnPlayerToMontainWait(bool random)
    {
        yield return new WaitForSeconds(0.2f);
        SpawnPlayerToMontain(random);
    }
    /// <summary>
    /// Acts only while a local player exists. It destroys the networked player, restores the HUD
    /// (the reset button only offline), leaves the kill cam, resets kills, spawns at a random point
    /// and removes the banner.
    /// </summary>
    public void Respawn(Vector3 pos)
    {
        if (CharacterMotor.myPlayer)
        {
            PhotonNetwork.Destroy(CharacterMotor.myPlayer.gameObject);
            GuiManager.instance.HideEndScreen();
            GuiManager.instance.MenuButton.SetActive(true);
            if (PhotonNetwork.offlineMode)
            {
                GuiManager.instance.ResetButton.SetActive(true);
            }
            instance.Camera.IsCrosshairEnabled = true;
            KillCamOff();
            KillCounterGui.Reset();
            SpawnPlayerToMontain(true);
            AdScript.DestroyBanner();
        }
    }
    /// <summary>
    /// random picks any shuffled point. Otherwise player ID modulo the count gives a fixed point,
    /// so ID 7 with 5 points uses index 2. The rotation faces (0, pos.y, 0), which is the world's
    /// vertical axis at the same height, so the look direction is level.
    /// </summary>
    public void SpawnPlayerToMontain(bool random)
    {
        Vector3 pos;
        if (random)
        {
            pos = iss.SpawnPoints[UnityEngine.Random.Range(0, iss.SpawnPoints.Length)];
        }
        else
        {
            pos = iss.SpawnPoints[PhotonNetwork.player.ID % iss.SpawnPoints.Length];
        }
        SpawnPlayer(pos, Quaternion.LookRotation(new Vector3(0, pos.y, 0) - pos, Vector3.up));
    }
    IEnumerator JumpButtonShow()
    {
        Terrain t = FindObjectOfType<Terrain>();
        while(true)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Makes up to 1000 tries of a point inside a sphere of radius range. It rejects points outside
    /// the map bounds or outside the storm circle, snaps to the navmesh within 200, and needs y
    /// above -5 and a complete path to SpawnHelper. The storm test uses the point before
    /// flattening, so its height adds to the distance. On failure it returns false with
    /// Vector3.zero.
    /// </summary>
    public bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < 1000; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range;
            if (CheckBound(randomPoint) || Vector3.Distance(randomPoint, StormOrigin) > (CylinderSize / 2) * RadiusFix)
            {
                continue;
            }
            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomPoint, out hit, 200, NavMesh.AllAreas))
            {
                if (hit.position.y > -5 && NavMesh.CalculatePath(hit.position, SpawnHelper.position, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
                {
                    result = hit.position;
                    return true;
                }
            }
        }
        result = Vector3.zero;
        return false;
    }
    /// <summary>
    /// The success flag is dropped, so a failed search gives Vector3.zero.
    /// </summary>
    public Vector3 GetRandomPoint()
    {
        Vector3 v;
        RandomPoint(transform.position, 100, out v);
        return v;
    }

    /// <summary>
    /// Makes up to five checks 3 seconds apart. Only a master client that has not seen "sw" spawns.
    /// It first publishes "sw" (offline by calling the handler directly), then spawns everything
    /// once and exits. A client that sees "sw" exits; otherwise it ends after the fifth check.
    /// </summary>
    IEnumerator SpawnWeapons()
    {
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForSeconds(3);
            if (!spawnedWeapons && PhotonNetwork.isMasterClient)
            {
                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable() { { "sw", true } };
                if (PhotonNetwork.offlineMode)
                {
                    OnPhotonCustomRoomPropertiesChanged(h);
                }
                else
                {
                    PhotonNetwork.room.SetCustomProperties(h);
                }
                Item item= new Item();
                List<int> usedSlots = new List<int>();
                int slot = 0;
                // 30 weapons drawn from all items except those with no prefab, ChainSaw and
                // Medkit; rarity maps to 0, 1 or 2 as instantiation data. The redraw loop needs at
                // least one eligible item to end.
                for (int t = 0; t < 30; t++)
                {
                    bool cont = true;
                    while (cont)
                    {
                        item = IngameScript.weaponItems.Items[UnityEngine.Random.Range(0, IngameScript.weaponItems.Items.Length)];
                        cont = item.prefab == null || item.type == WeaponType.ChainSaw || item.type == WeaponType.Medkit;
                    }
                    object[] ob = new object[1];
                    int rarityLevel = 0;
                    if (item.rarity == "Uncommon")
                    {
                        rarityLevel = 1;
                    }
                    else if (item.rarity == "Rare")
                    {
                        rarityLevel = 2;
                    }
                    ob[0] = rarityLevel;
                    // If all slots are taken after 10000 tries, slot keeps its last value and the
                    // slot is reused.
                    for (int j = 0; j < 10000; j++)
                    {
                        slot = UnityEngine.Random.Range(0, WeaponRandomPos.Length);
                        if (!usedSlots.Contains(slot))
                        {
                            usedSlots.Add(slot);
                            break;
                        }
                    }
                    PhotonNetwork.Instantiate(item.name, WeaponRandomPos[slot], Quaternion.identity, 0, ob);
                }
                
                // Second wave over up to 100 distinct WeaponSpawnPoints. The first 16 become
                // Wood2, the next 15 (k 16..30) Medkits with data 0, and the rest weapons. With 40
                // points that gives 16 wood, 15 medkits and 9 weapons.
                List<int> randomIndexesForSpawnPoints = new List<int>();
                Vector3 spawnPoint = Vector3.zero;
                int count = 100;
                if (WeaponSpawnPoints.Length < count)
                {
                    count = WeaponSpawnPoints.Length;
                }
                for (int k = 0; k < count; k++)
                {

                    // Distinct indices come from redrawing. Since count never exceeds the array
                    // length a free index always remains, though late draws may repeat many times.
                    while (true)
                    {
                        int spawnPointIndex = UnityEngine.Random.Range(0, WeaponSpawnPoints.Length);
                        if (!randomIndexesForSpawnPoints.Contains(spawnPointIndex))
                        {
                            spawnPoint = WeaponSpawnPoints[spawnPointIndex];
                            randomIndexesForSpawnPoints.Add(spawnPointIndex);
                            break;
                        }
                    }
                    if (k < 16)
                    {
                        PhotonNetwork.Instantiate("Wood2", spawnPoint, Quaternion.identity, 0);
                    }
                    else if (k < 31)
                    {
                        object[] ob = new object[1] { 0 };
                        PhotonNetwork.Instantiate("Medkit", spawnPoint, Quaternion.identity, 0, ob);
                    }
                    else
                    {
                        bool cont = true;
                        while (cont)
                        {
                            item = IngameScript.weaponItems.Items[UnityEngine.Random.Range(0, IngameScript.weaponItems.Items.Length)];
                            cont = item.prefab == null || item.type == WeaponType.ChainSaw || item.type == WeaponType.Medkit;
                        }
                        object[] ob = new object[1];
                        int rarityLevel = 0;
                        if (item.rarity == "Uncommon")
                        {
                            rarityLevel = 1;
                        }
                        else if (item.rarity == "Rare")
                        {
                            rarityLevel = 2;
                        }
                        ob[0] = rarityLevel;
                        PhotonNetwork.Instantiate(item.name, spawnPoint, Quaternion.identity, 0, ob);
                    }
                }
                 
                break;
            }
            else if (spawnedWeapons)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Makes up to five attempts 3 seconds apart. If the room has no "startTime", a master client
    /// publishes its own timestamp (offline by calling the handler directly) and stops, while other
    /// clients wait and retry. Once the key exists, all room properties go through the handler, so
    /// a late joiner also picks up "sw" and "GameTime". A client that never sees the key keeps
    /// StartTime 0 and its timer never runs.
    /// </summary>
    IEnumerator SetProperies()
    {
        startTime = PhotonNetwork.ServerTimestamp;
        for (int i = 0; i < 5; i++)
        {
            if (!PhotonNetwork.room.CustomProperties.ContainsKey("startTime"))
            {
                if (PhotonNetwork.isMasterClient)
                {
                    ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable() { { "startTime", startTime } };
                    if (PhotonNetwork.offlineMode)
                    {
                        OnPhotonCustomRoomPropertiesChanged(h);
                    }
                    else
                    {
                        PhotonNetwork.room.SetCustomProperties(h);
                    }
                    break;
                }
            }
            else
            {
                OnPhotonCustomRoomPropertiesChanged(PhotonNetwork.room.CustomProperties);
                break;
            }
            yield return new WaitForSeconds(3);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // These defaults apply in every mode; the lobby stops here. Three branches follow: bread
        // infection modes without a storm, battle royale for modes other than 4 and 9, and modes 4
        // and 9 without timer text or storm.
        GameTime = 200;
        CylinderSize = 999999;
        if (isLobby) return;
        Debug.LogError("StartIngame");
        if (GameModes.Breadinfection || GameModes.BreadinfectionParty)
        {
            Debug.LogError("feekke");
            StartCoroutine(SpawnPlayerToMontainWait(false));
            isBattleRoyale = false;
            Destroy(StormCylinder.gameObject);
            StartCoroutine(SpawnWeapons());
        }
        else if (PlayerPrefs.GetInt("Mode", 1) != 4 && PlayerPrefs.GetInt("Mode", 1) != 9)
        {
            
            StromImage = stromImage;
            isBattleRoyale = true;
            StormOrigin = StormCylinder.position;
            StormOrigin.y = 0;
            // Mode 0 uses the saved "gametime" in minutes (the default 7 gives 420 seconds). Other
            // battle royale modes use 420, and a room "GameTime" in minutes overrides both.
            if (PlayerPrefs.GetInt("Mode", 1) == 0)
            {
                GameTime = PlayerPrefs.GetInt("gametime", 7) * 60;
            }
            else
            {
                GameTime = 420;
            }
            if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null)
            {
                if (PhotonNetwork.room.CustomProperties.ContainsKey("GameTime"))
                {
                    GameTime = (int)PhotonNetwork.room.CustomProperties["GameTime"] * 60;
                }
            }
            fullTime = GameTime;

            // Only the x scale is read as the diameter; Update changes x and z and keeps
            // CylinderScale.y.
            CylinderScale = StormCylinder.localScale;
            CylinderSize = StormCylinder.localScale.x;
            CylinderFullSize = CylinderSize;
            StormCylinder.gameObject.SetActive(true);
            // Before the jump, the camera sits on pivot, 38.4 units back.
            Camera.transform.SetParent(pivot);
            Camera.transform.localPosition = new Vector3(0, 0, -38.4f);
            Camera.transform.localRotation = Quaternion.identity;
            StartCoroutine(SpawnPlayerToMontainWait(false));
            StartCoroutine(SpawnWeapons());
            StartCoroutine(JumpButtonShow());
        }
        else
        {
            Destroy(TimeText.gameObject);
            isBattleRoyale = false;
            Destroy(StormCylinder.gameObject);
            StartCoroutine(SpawnPlayerToMontainWait(false));
        }
        // Starts the ambient clip at a random offset.
        ambient.time = UnityEngine.Random.Range(0, ambient.clip.length);
        photonView = GetComponent<PhotonView>();
        if (PhotonNetwork.room != null)
        {
            StartCoroutine(SetProperies());
        }
        else
        {
            startTime = PhotonNetwork.ServerTimestamp;
            RandomNum = UnityEngine.Random.Range(1, 10000);
        }
        if (!PhotonNetwork.offlineMode)
        {
            playerCounterGui = FindObjectOfType<PlayerCounterGui>();
            // The win check only starts when more than one player is present at start; the counter
            // GUI lists every player.
            if (PhotonNetwork.playerList.Length > 1)
            {
                isValidWin = true;
                StartCoroutine(Check());
            }
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                playerCounterGui.Add(PhotonNetwork.playerList[i].ID);
            }
        }
    }

    PlayerCounterGui playerCounterGui;
    public bool isValidWin;
    public LayerMask lm2;
    int CheckNum;
    /// <summary>
    /// Each second it looks for fewer than 2 players, no win yet and fewer than 2 counted. Such
    /// seconds add to CheckNum, which is not reset, so from the fifth one (not always in a row) it
    /// forces a jump if needed, marks the win and triggers OnDead on the local player.
    /// </summary>
    IEnumerator Check()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (PhotonNetwork.playerList.Length < 2 && !playerCounterGui.win && playerCounterGui.counts.Count < 2)
            {
                CheckNum++;
                if (CheckNum >= 5)
                {
                    if (!myPlayer)
                    {
                        JumpBtnPress();
                    }
                    playerCounterGui.win = true;
                    if (CharacterMotor.myPlayerT)
                    {
                        CharacterMotor.myPlayerT.GetComponent<ResetOnDeath>().OnDead();
                    }
                }
            }
        }
    }
    public void OnDisconnectedFromPhoton()
    {
        // Only online matches react. Offline matches call Disconnect themselves in Awake, and
        // inOnline false keeps that from loading scene 0.
        if (inOnline)
        {
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.Disconnect();
            PhotonNetwork.LoadLevel(0);
            MenuScript.Disconnected = true;
            print("OnDisconnectedFromPhoton");
        }
    }
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (!isLobby)
        {
            // Only players not in Jumped leave the counter and get a death time; Add requires each
            // ID once.
            if (!Jumped.Contains(player.ID))
            {
                FindObjectOfType<PlayerCounterGui>().Del(player.ID);
                DeathTimes.Add(player.ID, PhotonNetwork.ServerTimestamp);
            }
            // Shows the text after the first ")" in the nickname, so "(3)Bob" shows "Bob". With no
            // ")" IndexOf gives -1 and Substring(0) keeps the whole name.
            EventDisp.instance.ShowEvent(player.NickName.Substring(player.NickName.IndexOf(")") + 1) + " Disconnected");
        }
    }
    [PunRPC]
    public void ShowWinner(string name, PhotonMessageInfo info)
    {
        // During the kill cam the winner is shown at once; otherwise it is stored for KillCamOn.
        if (Camera.isKillCam)
        {
            Instantiate(WinGong);
            GuiManager.instance.ShowWinner(name);
        }
        else
        {
            winner = name;
        }
    }
    /// <summary>
    /// Called both by Photon and directly offline. "startTime" arms Update's timer. "GameTime"
    /// arrives in minutes and becomes seconds, and it also resets fullTime.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        
        if (propertiesThatChanged.ContainsKey("startTime"))
        {
            startTimeisExist = true;
            StartTime = (int)propertiesThatChanged["startTime"];
        }
        if (propertiesThatChanged.ContainsKey("sw"))
        {
            spawnedWeapons = true;
        }
        if (propertiesThatChanged.ContainsKey("GameTime"))
        {
            GameTime = (int)propertiesThatChanged["GameTime"] * 60;
            fullTime = GameTime;
        }
    }
    public int StartTime = 0;
    public int RandomNum;
    bool startTimeisExist;
    float addy;
    // Update is called once per frame
    void Update()
    {
        if (myPlayer)
        {
            // Volume is 0.35 at height 30 or below and fades linearly to 0 at 130. At y = 80 it is
            // 0.5 times 0.35, so 0.175.
            ambient.volume = Mathf.Clamp(1 - (myPlayer.position.y - 30) / 100, 0, 1) * 0.35f;
        }
        if (StartTime != 0)
        {
            // The timer runs only once StartTime is set and a storm cylinder exists.
            if (StormCylinder)
            {
                // ServerTimestamp is in milliseconds. With fullTime 420 and 60000 ms elapsed,
                // GameTime is 360.
                GameTime = fullTime - (PhotonNetwork.ServerTimestamp - StartTime) / 1000f;
                // Once per match, when under 60 seconds remain, modes other than 4 and 9 play the
                // gong and show the revival panel.
                if (!showedEndRevival && GameTime < 60f)
                {
                    showedEndRevival = true;
                    if (PlayerPrefs.GetInt("Mode", 1) != 4 && PlayerPrefs.GetInt("Mode", 1) != 9)
                    {
                        Instantiate(IngameManager.instance.WinGong);
                        GuiManager.instance.EndRevival.SetActive(true);
                    }
                }
                if (GameTime < 0)
                {
                    // Once time runs out the diameter is 0 at rest height.
                    GameTime = 0;
                    sz = 0f;
                    addy = 1.22f;
                }
                else
                {
                    sz *= 0.5f;
                    // sz is the fraction of time left, mapped to a diameter factor that alternates
                    // between holding and shrinking. Each shrinking segment ends at the next hold
                    // value, so the diameter never jumps between segments.
                    sz = GameTime / fullTime;
                    addy = 1.22f;
                    if (sz > 0.75f)
                    {
                        // Above 0.75 the factor is sz times 0.88 while the cylinder rises. At sz 1
                        // y is 1.22 - 250 = -248.78, at sz 0.8 it is -48.78, and at 0.75 it
                        // reaches 1.22 with factor 0.66.
                        addy -= 250 * ((sz - 0.75f) * 4);
                        sz *= 0.88f;
                    }
                    else if (sz > 0.66f)
                    {
                        sz = 0.66f;
                    }
                    else if (sz > 0.5f)
                    {
                        // Shrinks from 0.66 at sz 0.66 to 0.5 × 0.82 = 0.41 at sz 0.5.
                        sz *= 1f - 0.18f * (1f - (sz - 0.5f) / 0.16f);
                    }
                    else if (sz > 0.41f)
                    {
                        sz = 0.41f;
                    }
                    else if (sz > 0.16f)
                    {
                        // Shrinks from 0.41 at sz 0.41 to 0.41 - 0.33 = 0.08 at sz 0.16.
                        sz = 0.41f - (1f - ((sz - 0.16f) / 0.25f)) * 0.33f;
                    }
                    else if (sz > 0.08f)
                    {
                        sz = 0.08f;
                    }
                    else if (sz > 0.027f)
                    {
                        sz = 0.08f;
                    }
                    else
                    {
                        // The final segment shrinks to 0; at sz 0.027 it gives about 0.08,
                        // matching the hold above.
                        sz *= 2.96f;
                    }
                }
                min = Mathf.FloorToInt(GameTime / 60f);
                sec = Mathf.FloorToInt(GameTime % 60f);
                // Shown as minutes:seconds, so 125.7 seconds reads 2:05.
                TimeText.text = min + ":" + sec.ToString("00");
                CylinderSize = CylinderFullSize * sz;
                CylinderScale.x = CylinderSize;
                CylinderScale.z = CylinderSize;
                stormPos = StormCylinder.position;
                // Only x, z and the height change; the cylinder's y scale stays as captured in
                // Start.
                stormPos.y = addy;
                StormCylinder.position = stormPos;
                StormCylinder.localScale = CylinderScale;
            }
        }
    }

    int min;
    int sec;
    float sz;
    Vector3 stormPos;
    bool showedEndRevival;
    /// <summary>
    /// Touches the overlay only when the requested state differs from the static stormState.
    /// </summary>
    public static void StormImageState(bool state)
    {
        if (!state)
        {
            if (stormState)
            {
                stormState = false;
                StromImage.SetActive(false);
            }
        }
        else
        {
            if (!stormState)
            {
                stormState = true;
                StromImage.SetActive(true);
            }
        }
    }
    /// <summary>
    /// True when the flattened position lies farther from StormOrigin than the scaled radius. With
    /// CylinderSize 400 and RadiusFix 0.99 the limit is 198; with the 999999 default no point is
    /// outside.
    /// </summary>
    public static bool isOnStorm(Vector3 pos)
    {
        pos.y = 0;
        if (Vector3.Distance(pos, StormOrigin) > (CylinderSize / 2) * instance.RadiusFix)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Subtracting range makes this true only when the whole circle of that radius around pos is
    /// outside. Distance 210 with range 10 gives 200 &gt; 198, so true.
    /// </summary>
    public static bool isOnStorm(Vector3 pos, float range)
    {
        pos.y = 0;
        if (Vector3.Distance(pos, StormOrigin) - range > (CylinderSize / 2) * instance.RadiusFix)
        {
            return true;
        }
        return false;
    }
    static bool stormState;

    public Vector3 RandomPointOnStorm(Vector3 pos)
    {
        Vector3 vOut = pos;
        // RandomPoint always writes the out value, so a failed search returns Vector3.zero, not
        // pos.
        RandomPoint(pos, 100, out vOut);
        return vOut;
    }
    /// <summary>
    /// Goes through pickups from nearest to farthest. It accepts the first one inside the storm
    /// circle with a valid weaponID that is not a ChainSaw and a reachable navmesh point. If none
    /// qualifies it returns the last pickup tried, and with no pickups Vector3.zero.
    /// </summary>
    public Vector3 GetRandomWeaponPos(Vector3 pos, bool first)
    {
        Vector3 vOut = Vector3.zero;
        Transform bestTarget;
        bool bestWeap = UnityEngine.Random.Range(0, 2) == 0;
        bestWeap = true;
        float closestDistance = Mathf.Infinity;
        float dis;
        List<int> used = new List<int>();
        for (int i = 0; i < 1000; i++)
        {
            if (PickUpWeapons.Count < 1)
            {
                break;
            }
            if (bestWeap)
            {
                bestTarget = null;
                closestDistance = Mathf.Infinity;
                for (int j = 0; j < PickUpWeapons.Count; j++)
                {
                    dis = Vector3.Distance(PickUpWeapons[j].position, pos);
                    // The strict comparison keeps the earlier index on equal distances; indices in
                    // used are never picked again.
                    if (closestDistance > dis && !used.Contains(j))
                    {
                        closestDistance = dis;
                        bestTarget = PickUpWeapons[j];
                    }
                }
                if (bestTarget == null)
                {
                    return vOut;
                }
                used.Add(PickUpWeapons.IndexOf(bestTarget));
            }
            else
            {
                bestTarget = PickUpWeapons[UnityEngine.Random.Range(0, PickUpWeapons.Count)];
            }
            vOut = bestTarget.position;
            if (Vector3.Distance(vOut, StormOrigin) < ((CylinderSize / 2) * instance.RadiusFix))
            {
                PickUpWeapon pw = bestTarget.GetComponent<PickUpWeapon>();
                if (pw.weaponID != -1 && IngameScript.weaponItems.Items[pw.weaponID].type != WeaponType.ChainSaw)
                {
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(vOut, out hit, 200, NavMesh.AllAreas))
                    {
                        if (hit.position.y > -5 && NavMesh.CalculatePath(hit.position, SpawnHelper.position, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
                        {
                            break;
                        }
                    }
                }
            }
        }
        return vOut;
    }



    /// <summary>
    /// Returns the pickup strictly closer than smallest (1 unit by default) and nearest among
    /// those, or null. With pickups at 0.6 and 0.4 it returns the one at 0.4.
    /// </summary>
    public Transform GetClosestWeapon(Vector3 pos, float smallest = 1)
    {
        Transform bestTarget = null;
        float distance;
        for (int j = 0; j < PickUpWeapons.Count; j++)
        {
            distance = Vector3.Distance(pos, PickUpWeapons[j].position);
            if (smallest > distance)
            {
                smallest = distance;
                bestTarget = PickUpWeapons[j];
            }
        }
        return bestTarget;
    }
}
