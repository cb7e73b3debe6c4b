/*
 * Runs the wave-based infection mode, plus a few gameplay helpers. In the infection modes,
 * BotManager sets up fog, music and the timer text, and then two coroutines drive play. On the
 * master client, a 0.2 s loop spawns enemies through PhotonNetwork.Instantiate while a wave is
 * active. A 1 s loop sends RPCs to all clients that move play from a regular wave to a boss fight
 * to the next wave, and it times the 30 s break from a shared server timestamp. Bots report
 * themselves through RegistBot and UnRegistBot so the remaining count stays current, and
 * FixedUpdate pushes overlapping BotsInvalid transforms apart. BoxScript scores a box once when
 * the player enters it, and BuildBtn switches the touch UI and weapon into and out of build mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using CoverShooter;
using ControlFreak2;

public class BotManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake so other scripts can reach the manager directly; a later instance
    /// overwrites it.
    /// </summary>
    public static BotManager instance;
    /// <summary>
    /// Live enemies added by RegistBot. The spawner caps this list at 20, and Timer ends a phase
    /// only when it is empty.
    /// </summary>
    public List<Bot> Bots = new List<Bot>();
    /// <summary>
    /// Transforms that FixedUpdate pushes apart in pairs when their XZ circles overlap.
    /// </summary>
    public List<Transform> BotsInvalid = new List<Transform>();
    private IngameManager ingameManager;
    private GuiManager guiManager;
    private PhotonView photonView;
    public Transform[] SpawnPoint;
    private int wave;
    private bool AddedDifficult;
    private Text timeText;
    /// <summary>
    /// True while enemies spawn and the counter is shown, false during the 30 s break after
    /// StartWave. With nothing queued at startup, the master's Timer first sends StartBossFight(0),
    /// which queues difficult - 1 enemies; once those are gone, StartWave(1) follows.
    /// </summary>
    private bool inWave = true;
    public int difficult = 1;
    private AudioSource audioSource;
    private AudioSource bossAudioSource;
    private AudioClip bossClip;
    private float endFog;
    private float nowFog;
    /// <summary>
    /// Enemies still to spawn in this phase. RegistBot moves one from here into Bots, so waveBots +
    /// Bots.Count is the remaining total that ShowWave reports.
    /// </summary>
    public int waveBots;
    [SerializeField]
    string[] Enemies;
    float speed;
    float waveStart;
    /// <summary>
    /// Each spawn sends ++botCounter as data [1], so the first spawned enemy gets 3001; only the
    /// master increments it.
    /// </summary>
    int botCounter = 3000;
    /// <summary>
    /// Cached waits reused by the coroutines instead of allocating a new one on each loop.
    /// </summary>
    WaitForSeconds w02 = new WaitForSeconds(0.2f);
    WaitForSeconds w1 = new WaitForSeconds(1f);

    void Awake () {
        instance = this;
        // RandomPoint reuses this one path object for every CalculatePath call, so it must exist
        // before spawning starts.
        path = new NavMeshPath();
    }

    public void RegistBot(Bot bot) {
        Bots.Add(bot);
        waveBots--;
        ShowWave();
    }

    /// <summary>
    /// The Contains check turns a repeated or unknown removal into a no-op that leaves the text
    /// alone.
    /// </summary>
    public void UnRegistBot(Bot bot) {
        if (Bots.Contains(bot)) {
            Bots.Remove(bot);
            ShowWave();
        }
    }
    
    void Start () {
        // Everything below runs only in the two infection modes; in any other mode, only this
        // component is removed.
        if (GameModes.Breadinfection || GameModes.BreadinfectionParty) {
            Color endFogColor = new Color(0.509434f, 0.1551365f, 0.03604485f);
            RenderSettings.fogColor = endFogColor;
            // A negative start distance means linear fog is already above zero at the camera. 400
            // is the end distance during the break, and Timer lowers the target to 100 when a wave
            // begins.
            RenderSettings.fogStartDistance = -20;
            endFog = 400;
            nowFog = endFog;
            RenderSettings.fogEndDistance = endFog;
            Camera.main.clearFlags = CameraClearFlags.SolidColor;
            Camera.main.backgroundColor = new Color(0.764151f, 0.2685507f, 0.01802243f);

            guiManager = GuiManager.instance;
            timeText = guiManager.TimeText;
            timeText.gameObject.SetActive(true);
            timeText.text = "0:30";
            timeText.fontSize = 27;

            ingameManager = IngameManager.instance;
            photonView = GetComponent<PhotonView>();

            audioSource = GetComponent<AudioSource>();
            audioSource.clip = Resources.Load<AudioClip>("biambient");
            bossClip = Resources.Load<AudioClip>("bossclip");
            // A separate source, added at runtime, holds the looping boss clip so the ambient
            // source can be paused and resumed on its own.
            bossAudioSource = gameObject.AddComponent<AudioSource>();
            bossAudioSource.volume = 0.5f;
            bossAudioSource.clip = bossClip;
            bossAudioSource.playOnAwake = false;
            bossAudioSource.loop = true;
            audioSource.Stop();

            // Each coroutine runs its first iteration immediately, before the difficulty below is
            // read.
            StartCoroutine(BreadInfectionSpawn());
            StartCoroutine(Timer());

            // Online, the room property wins; offline or without the property, the locally saved
            // setting is used, defaulting to 1.
            if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("difficult")) {
                difficult = (int)PhotonNetwork.room.CustomProperties["difficult"];
            }
            else {
                difficult = PlayerPrefs.GetInt("biDifficult", 1);
            }

            // ResetWave and ResetWaveStart are static, so they survive a scene reload. When set,
            // the stored wave and start time are restored locally by a direct call rather than an
            // RPC, and then cleared to -1 along with ResetList so they apply only once.
            if (ResetWave != -1) {
                StartWave(ResetWave, ResetWaveStart);
                ResetWave = -1;
                ResetWaveStart = -1;

                foreach (var o in ResetList) {
                    SceneManager.MoveGameObjectToScene(o, SceneManager.GetActiveScene());
                }
                ResetList.Clear();
            }
        }
        else {
            Destroy(this);
        }
	}

    /// <summary>
    /// Runs on every client every 0.2 s. Only the master spawns, and only during an active wave
    /// with fewer than 20 live bots and enemies still queued, so at most 5 spawns happen per
    /// second. All clients ease the fog.
    /// </summary>
    IEnumerator BreadInfectionSpawn() {
        while (true) {
            if (PhotonNetwork.isMasterClient && inWave && Bots.Count < 20 && waveBots > 0) {
                int type = Random.Range(0, Enemies.Length);
                // Data sent with the prefab: [0] enemy index, [1] id, [2] random 0 or 1, [3]
                // random 0 to 4, [4], [5] and [7] floats that grow with wave and difficulty, and
                // [6] speed. At wave 2 and difficulty 1, a regular enemy gets [5] = 40 + 20 + 15 =
                // 75, [7] = 4 + 10 = 14 and speed 2.7 or 3.0; a boss gets [4] = 2.8, [5] = 400 and
                // [7] = 40.
                object[] instantiationData = new object[8];
                instantiationData[0] = type;
                instantiationData[1] = ++botCounter;
                instantiationData[2] = Random.Range(0, 2);
                instantiationData[3] = Random.Range(0, 5);
                if (!inBossFight) {
                    instantiationData[4] = 1f;
                    instantiationData[5] = 40f + 10 * wave + 15 * difficult;
                    speed = 2.3f + 0.1f * wave + 0.3f * Random.Range(0, 2) + 0.2f * difficult;
                    // Speed is capped at 3.7: wave 10 at difficulty 3 already gives 2.3 + 1.0 +
                    // 0.6 = 3.9 before the random step and is clamped.
                    if (speed > 3.7f)
                        speed = 3.7f;
                    instantiationData[6] = speed;
                    instantiationData[7] = 2f * wave + 10 * difficult;
                }
                else {
                    instantiationData[4] = 2 + 0.2f * wave + 0.4f * difficult;
                    instantiationData[5] = 300f + 10 * wave + 80 * difficult;
                    speed = 2.3f + 0.1f * wave + 0.3f * Random.Range(0, 2) + 0.2f * difficult;
                    if (speed > 3.7f)
                        speed = 3.7f;
                    instantiationData[6] = speed;
                    instantiationData[7] = 5f * wave + 30 * difficult;
                }
                SpawnJamEnemy(instantiationData);
            }
            // Each tick closes 20% of the remaining gap, and easing stops once the gap is within 1
            // unit. Going from 400 to 100 takes 26 ticks, about 5 s.
            if (Mathf.Abs(endFog - nowFog) > 1) {
                nowFog = Mathf.Lerp(nowFog, endFog, 0.2f);
                RenderSettings.fogEndDistance = nowFog;
            }
            yield return w02;
        }
    }

    /// <summary>
    /// Sent to all clients by Timer, or run locally from Start on a reset. It resets play to a 30 s
    /// break and queues the new wave's enemies; for example, wave 1 at difficulty 1 queues 16 + 4 +
    /// 10 = 30. The gong is skipped while waveStart is still 0.
    /// </summary>
    [PunRPC]
    public void StartWave(int _wave, int _waveStart) {
        if (waveStart != 0)
            Instantiate(IngameManager.instance.WinGong);
        audioSource.time = 0;
        audioSource.Play();
        bossAudioSource.Pause();

        wave = _wave;
        endFog = 400;
        guiManager.TimeText.text = "0:30";
        waveBots = 16 + 4 * wave + 10 * difficult;
        waveStart = _waveStart;

        inWave = false;
        inBossFight = false;

        GetComponent<AudioSource>().Stop();
        // For the local player: a living player is revived if needed, gets SetHealth(-1), and has
        // every gun refilled. A dead player respawns one unit to the -x side of the first other
        // character in the list, and stays dead if there is none.
        if (CharacterMotor.myPlayerT) {
            if (CharacterMotor.myPlayer.IsAlive) {
                if (CharacterMotor.myPlayer.isRevive)
                    CharacterMotor.myPlayer.Revive();
                CharacterMotor.myPlayerT.GetComponent<CharacterHealth>().SetHealth(-1);
                foreach (var weapon in CharacterMotor.myPlayer.Weapons) {
                    if (weapon.Item) {
                        Gun gun = weapon.Item.GetComponent<Gun>();
                        if (gun) {
                            gun.fullAmmo();
                        }
                    }
                }
            }
            else {
                CharacterMotor my = CharacterMotor.myPlayer;
                foreach (var cm in ingameManager.CharacterMotors) {
                    if (cm != my) {
                        IngameManager.instance.Respawn(cm.transform.position + Vector3.left);
                        break;
                    }
                }
            }
        }
    }
    
    bool inBossFight;
    /// <summary>
    /// Switches to boss music and queues _wave + difficult - 1 bosses. Wave 3 at difficulty 2 gives
    /// 4, while wave 0 at difficulty 1 gives 0, so Timer moves straight on to the next wave.
    /// </summary>
    [PunRPC]
    public void StartBossFight(int _wave) {
        audioSource.Pause();
        bossAudioSource.Play();
        inBossFight = true;
        waveBots = _wave + (difficult - 1);
    }

    /// <summary>
    /// Updates only during an active wave. The number shown is queued plus live enemies, with a
    /// different label during a boss fight.
    /// </summary>
    void ShowWave() {
        if (timeText != null && inWave) {
            if (inBossFight) {
                timeText.text = "波数: " + wave + "\t 终极怪: " + (waveBots + Bots.Count);
            }
            else {
                timeText.text = "波数: " + wave + "\t 僵尸: " + (waveBots + Bots.Count);
            }
        }
    }
    
    /// <summary>
    /// Photon callback: a changed room difficulty applies to later spawns and to the enemy count of
    /// the next StartWave.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) {
        if (propertiesThatChanged.ContainsKey("difficult")) {
            difficult = (int) propertiesThatChanged["difficult"];
            AddedDifficult = true;
        }
    }
    
    /// <summary>
    /// Ticks every second on all clients. The master advances only when the active phase has
    /// nothing queued and nothing alive: a regular wave leads to a boss fight at the same wave, and
    /// a boss fight leads to StartWave with wave + 1 and the current server time.
    /// </summary>
    IEnumerator Timer() {
        while (true) {
            if (PhotonNetwork.isMasterClient && Bots.Count <= 0 && waveBots <= 0 && inWave) {
                if (inBossFight) {
                    photonView.RPC("StartWave", PhotonTargets.All, ++wave, PhotonNetwork.ServerTimestamp);
                } else {
                    photonView.RPC("StartBossFight", PhotonTargets.All, wave);
                }
            }

            if (waveStart != 0) {
                if (!inWave) {
                    // ServerTimestamp is shared by all clients, so their countdowns agree. Integer
                    // division counts whole seconds; for example, 12,500 ms elapsed gives 30 - 12
                    // = 18, shown as 0:18.
                    GameTime = 30 - (PhotonNetwork.ServerTimestamp - waveStart) / 1000;

                    min = Mathf.FloorToInt(GameTime / 60F);
                    sec = Mathf.FloorToInt(GameTime % 60F);
                    guiManager.TimeText.text = "下一波: " + min + ":" + sec.ToString("00");

                    // At zero the wave begins: the fog target drops to 100, the counts appear, the
                    // banner pops from 80% back to full size with an elastic ease over 1 s, and
                    // the ambient track restarts.
                    if (GameTime <= 0f) {
                        endFog = 100;
                        inWave = true;
                        ShowWave();
                        guiManager.StartWaveText.gameObject.SetActive(true);
                        Vector3 scale = guiManager.StartWaveText.localScale;
                        guiManager.StartWaveText.localScale *= 0.8f;
                        guiManager.StartWaveText.DOScale(scale, 1).SetEase(Ease.OutElastic);
                        Instantiate(IngameManager.instance.WinGong);
                        audioSource.time = 0f;
                        audioSource.Play();
                    }
                }
            }
            yield return w1;
        }
    }

    float startTime;
    float GameTime;
    int min;
    int sec;

    /// <summary>
    /// Static, so these persist across scene loads; -1 means there is no wave to restore.
    /// </summary>
    static int ResetWave = -1;
    static int ResetWaveStart = -1;
    static List<GameObject> ResetList = new List<GameObject>();
    int lastbot;

    /// <summary>
    /// Makes up to 5000 tries. A point inside a sphere of radius range is pushed outward by
    /// minRange, so it lies between minRange and range + minRange from center. The point is
    /// rejected if it is within 40 units of any character. Otherwise it is snapped to the NavMesh
    /// within 200 units and kept only if it is above y = -5 and has a complete path to SpawnHelper.
    /// On failure the method returns false and Vector3.zero.
    /// </summary>
    public bool RandomPoint(Vector3 center, float range, out Vector3 result, float minRange = 0)
    {
        for (int i = 0; i < 5000; i++)
        {
            valid = true;
            Vector3 randomPoint = Random.insideUnitSphere * range;
            randomPoint += randomPoint.normalized * minRange + center;
            for (int j = 0; j < ingameManager.CharacterMotors.Count; j++)
            {
                if (Vector3.Distance(ingameManager.CharacterMotors[j].transform.position, randomPoint) < 40f)
                {
                    valid = false;
                    break;
                }
            }
            NavMeshHit hit;
            if (valid && NavMesh.SamplePosition(randomPoint, out hit, 200.0f, -1))
            {
                if (hit.position.y > -5f && NavMesh.CalculatePath(hit.position, ingameManager.SpawnHelper.position, -1, path) && path.status == NavMeshPathStatus.PathComplete)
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
    /// Centers the search on a random character, 40 to 90 units away, or within 1000 units of the
    /// manager when there are no characters. If no point is found, this spawn is skipped and the
    /// loop retries 0.2 s later. The bot faces horizontally toward the world Y axis and is created
    /// 0.3 units above the ground through Photon, so every client receives the data.
    /// </summary>
    public void SpawnJamEnemy(object[] instantiationData)
    {
        int type = (int)instantiationData[0];
        Vector3 point;
        bool found;
        int cmCount = ingameManager.CharacterMotors.Count;
        if (cmCount > 0)
        {
            found = RandomPoint(ingameManager.CharacterMotors[Random.Range(0, cmCount)].transform.position, 50f, out point, 40f);
        }
        else
        {
            found = RandomPoint(transform.position, 1000f, out point);
        }
        if (!found)
        {
            return;
        }

        Vector3 lookDirection = new Vector3(0, point.y, 0) - point;
        Quaternion rotation = Quaternion.LookRotation(lookDirection, Vector3.up);

        GameObject bot = PhotonNetwork.Instantiate(Enemies[type], point + Vector3.up * .3f, rotation, 0, instantiationData);
        bot.SetActive(true);
    }

    /// <summary>
    /// Compares squared distance with the squared radius sum, so no square root is needed; centers
    /// 1 apart with radii of 0.5 each count as overlapping.
    /// </summary>
    private bool DoCirclesOverlap(float x1, float y1, float r1, float x2, float y2, float r2) {
        return Mathf.Abs((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) <= (r1 + r2) * (r1 + r2);
    }

    int n;
    float fDistance;

    float rad1;
    float rad2;

    Transform ball;
    Transform target;
    Vector3 ballpos;
    Vector3 targetpos;
    NavMeshPath path;
    bool valid;

    /// <summary>
    /// Every third physics step, each ordered pair is checked, so a pair can be handled twice;
    /// positions are reread each time, so the second pass sees the first push. For two unit-scale
    /// objects 0.6 apart on x, the depth is 0.4 and each moves 0.6 × 0.4 = 0.24, leaving them 1.08
    /// apart and no longer overlapping.
    /// </summary>
    void FixedUpdate() {
        n++;
        if (n == 3) {
            n = 0;
            for (int i = 0; i < BotsInvalid.Count; i++)
            {
                ball = BotsInvalid[i];
                for (int j = 0; j < BotsInvalid.Count; j++)
                {
                    target = BotsInvalid[j];
                    if (i != j) {
                        ballpos = ball.position;
                        targetpos = target.position;

                        rad1 = 0.5f * ball.localScale.x;
                        rad2 = 0.5f * target.localScale.x;
                        if (DoCirclesOverlap(ballpos.x, ballpos.z, rad1, targetpos.x, targetpos.z, rad2)) {
                            if (Mathf.Abs(ballpos.y - targetpos.y) < ball.localScale.x + target.localScale.x)//如果y轴被碰撞
                            {

                                //设置修正量
                                fDistance = rad1 + rad2 - Mathf.Sqrt((ballpos.x - targetpos.x) * (ballpos.x - targetpos.x) + (ballpos.z - targetpos.z) * (ballpos.z - targetpos.z));

                                // The push scales the full center offset by the overlap depth, but
                                // only its x and z parts are applied.
                                Vector3 push = (ballpos - targetpos) * fDistance;

                                //ball向外扩散
                                ballpos.x += push.x;
                                ballpos.z += push.z;

                                //target向外扩散
                                targetpos.x -= push.x;
                                targetpos.z -= push.z;

                                //修改坐标
                                ball.position = ballpos;
                                target.position = targetpos;
                            }
                        }
                    }
                }
            }
        }
    }
}
public class box : MonoBehaviour {

    void Start () {
		
	}
	
	void Update () {
		
	}
}

public class BoxScript : MonoBehaviour
{
    /// <summary>
    /// The box's name acts as a one-shot flag: "1" scores once and is renamed "0", so later entries
    /// by a Player-tagged collider add nothing.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (transform.name == "1")
            {
                transform.name = "0";
                RocketRideScript.AddScore();
            }
        }

    }

}

public class BuildBtn : MonoBehaviour {

    [SerializeField] GameObject[] Hide;
    [SerializeField] GameObject[] Show;
    [SerializeField] Image[] FireButtons;
    [SerializeField] Sprite FireSprite;
    [SerializeField] Sprite PutSprite;
    Toggle toggle;
    public bool isOn;
    int lastWeapon;

    void Start () {
        toggle = GetComponent<Toggle>();
	}

    /// <summary>
    /// Undoes PressBtn, reselecting the remembered weapon only if the player is alive. It runs even
    /// when build mode is already off, so Reset always restores the normal UI.
    /// </summary>
    void Off() {
        isOn = false;
        foreach(var go in Hide) {
            go.SetActive(true);
        }
        foreach(var go in Show) {
            go.SetActive(false);
        }
        BuildSystem.instantiate.Show(false);
        if (CharacterMotor.myPlayer.IsAlive) {
            CharacterMotor.myPlayer.InputWeapon(lastWeapon);
        }
        foreach (var go in FireButtons) {
            go.sprite = FireSprite;
            go.GetComponent<TouchButtonSpriteAnimator>().SetSprite(FireSprite);
        }
    }

    public void Reset() {

        BuildSystem.instantiate.Reset();
        Off();
    }
	
    /// <summary>
    /// Entering build mode is refused while the player is falling, parachuting or in the revive
    /// state. It swaps the hidden and shown objects, remembers the current weapon, selects weapon
    /// 0, and gives the fire buttons the place sprite.
    /// </summary>
    public void PressBtn() {
        if (isOn) {
            Off();
        }
        else {
            if (CharacterMotor.myPlayer.Falling || CharacterMotor.myPlayer.Parachute || CharacterMotor.myPlayer.isRevive)
                return;
            isOn = true;
            foreach (var go in Hide) {
                go.SetActive(false);
            }
            foreach (var go in Show) {
                go.SetActive(true);
            }
            BuildSystem.instantiate.Show(true);
            lastWeapon = CharacterMotor.myPlayer.CurrentWeapon;
            CharacterMotor.myPlayer.InputWeapon(0);
            foreach (var go in FireButtons) {
                go.sprite = PutSprite;
                go.GetComponent<TouchButtonSpriteAnimator>().SetSprite(PutSprite);
            }
        }
    }
}
