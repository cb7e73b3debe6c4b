/*
 * Runs a networked melee enemy that chases the nearest live player and is controlled only by the
 * client that owns its Photon view. Awake registers it with BotManager and sets up two path
 * buffers, and Start reads size, health, speed and damage from the instantiation data. Once
 * enabled, three loops run: one picks a target every second, one applies paths and triggers
 * attacks every 0.1 s, and one opens nearby doors every 4 s. When no complete navmesh path exists,
 * LateUpdate moves the bot by hand instead. Hits arrive through OnHitPhoton, and the owner's
 * OnDeadPhoton broadcast turns the body into physics before Destroyer removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using CoverShooter;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class Bot : MonoBehaviour {

    private NavMeshAgent nma;
    private IngameManager ingameManager;
    private BotManager botManager;
    private Animator animator;
    private PhotonView photonView;
    [SerializeField]
    private float Damage = 20;
    public float Health;
    public float MaxHealth;
    private float size;
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] Sounds;
    private Transform Spine;
    private Quaternion spineR;
    private int anim;
    [SerializeField]
    private Transform AimTransform;
    /// <summary>
    /// Mask for the ground-finding raycast in LateUpdate.
    /// </summary>
    public LayerMask layerMask = -45057;
    private float dist;
    /// <summary>
    /// Shared by changePath (best path or straight-line distance), waitUpdate (flat distance to
    /// target) and Attack (closest distance), so each reads whatever the last writer left.
    /// </summary>
    private float max;
    private float imax;
    private CharacterMotor player;
    private CharacterMotor invalidPlayer;
    /// <summary>
    /// True when the chosen target won only by straight-line fallback; the agent is then disabled
    /// and LateUpdate steers the bot by hand.
    /// </summary>
    private bool isInvalid;
    private bool isPartal;
    private Vector3 invalidPos;
    private float AttackTimer;
    private float soundTimer;
    private NavMeshPath path;
    /// <summary>
    /// Two alternating buffers: once a path wins, playerPath keeps that buffer and path moves to
    /// the other, so the next CalculatePath cannot overwrite the path handed to the agent.
    /// </summary>
    private NavMeshPath[] paths = new NavMeshPath[2];
    private int nid;
    private NavMeshPath playerPath;
    private float pathdist;
    private bool newpath;
    private bool offpath;
    /// <summary>
    /// Tracks membership in BotManager.BotsInvalid so the transform is added or removed once per
    /// change rather than every pass.
    /// </summary>
    private bool addedInvalid;
    private Vector3 relativePos;
    private Vector3 lastPos;
    private RaycastHit hit;
    private Vector3 pos;
    /// <summary>
    /// Time after which LateUpdate may cast a new ground ray, giving at most one ray per 0.1 s.
    /// </summary>
    private float RTime;
    /// <summary>
    /// Ground height offset from the last ray, reused until the next ray.
    /// </summary>
    private float addpy;
    private bool rayed;
    /// <summary>
    /// Cached waits reused by each coroutine loop instead of a new object per yield.
    /// </summary>
    private WaitForSeconds w01 = new WaitForSeconds(0.1f);
    private WaitForSeconds w1 = new WaitForSeconds(1);
    private WaitForSeconds w4 = new WaitForSeconds(4);
    /// <summary>
    /// Local offset 0.8 units up, sent as the hit point with melee hits.
    /// </summary>
    private Vector3 hitpos = new Vector3(0,0.8f,0);
    /// <summary>
    /// Cleared in OnDeadPhoton; every coroutine loop and LateUpdate check it.
    /// </summary>
    private bool isAlive = true;
    // Use this for initialization
    void Awake() {
        nma = GetComponent<NavMeshAgent>();
        photonView = GetComponent<PhotonView>();
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        botManager = BotManager.instance;
        ingameManager = IngameManager.instance;
        // This bone receives the hit recoil rotation in LateUpdate.
        Spine = animator.GetBoneTransform(HumanBodyBones.Spine);
        // Registration happens in Awake, before Start reads any network data.
        botManager.RegistBot(this);
        for (int i = 0; i < 2; i++) {
            paths[i] = new NavMeshPath();
        }
        // path starts on buffer 0; changePath swaps it after each accepted result.
        path = paths[0];
    }

    void Start() {
        ingameManager = IngameManager.instance;
        // Index 1 of the instantiation data is the key for CharacterOwners and the attacker id; 2
        // is the animation variant, 4 size, 5 health, 6 speed and 7 damage.
        anim = (int)photonView.instantiationData[2];
        animator.SetFloat("Anim", anim);
        // Falls back to the upper chest bone when no aim point is assigned.
        AimTransform = AimTransform ? AimTransform : animator.GetBoneTransform(HumanBodyBones.UpperChest);
        ingameManager.CharacterAim.Add(AimTransform);
        size = (float)(photonView.instantiationData[4]);
        Health = (float)(photonView.instantiationData[5]);
        MaxHealth = Health;
        // Larger bots animate slower: size 3 gives a divisor of 1 + (3 - 1) / 2 = 2, which halves
        // the animator speed.
        animator.speed /= 1f + (size - 1f) / 2f;
        transform.localScale *= size;
        // Only bots noticeably above size 1 get a fire effect on the spine and LOD distances
        // multiplied by size.
        if (size > 1.01f) {
            Transform fire = Instantiate(Resources.Load<GameObject>("Fire"), animator.GetBoneTransform(HumanBodyBones.Spine).transform).transform;
            fire.localPosition = Vector3.zero;
            fire.localRotation = Quaternion.identity;
            // Turning the effect off and on reruns its OnDisable and OnEnable after it has been
            // placed.
            fire.gameObject.SetActive(false);
            fire.gameObject.SetActive(true);
            LodScript lod = GetComponentInChildren<LodScript>();
            if (lod) {
                for (int i = 0; i < lod.distances.Length; i++) {
                    lod.distances[i] *= size;
                }
            }
        }
        Damage = (float)(photonView.instantiationData[7]);
        nma.speed = (float)(photonView.instantiationData[6]);
        // newscale already includes the size factor; the bot grows from half scale to it over one
        // second with an elastic ease.
        Vector3 newscale = transform.localScale;
        transform.localScale = Vector3.one * 0.5f;
        transform.DOScale(newscale, 1).SetEase(Ease.OutElastic);
        ingameManager.CharacterOwners.Add((int)photonView.instantiationData[1], transform);
        // Seeds the position that LateUpdate uses for manual movement.
        lastPos = transform.position;
    }

    /// <summary>
    /// Undoes the Start and changePath registrations, and touches BotsInvalid only when this bot
    /// was added.
    /// </summary>
    void OnDestroy() {
        BotManager.instance.UnRegistBot(this);
        IngameManager.instance.CharacterOwners.Remove((int)photonView.instantiationData[1]);
        if (addedInvalid) {
            botManager.BotsInvalid.Remove(transform);
            addedInvalid = false;
        }
    }

    /// <summary>
    /// All three loops run while isAlive, so death ends them; disabling the object stops them, and
    /// enabling it starts them again.
    /// </summary>
    void OnEnable() {
        StartCoroutine(waitUpdate());
        StartCoroutine(changePath());
        StartCoroutine(DoorOpener());
    }

    /// <summary>
    /// Sums the straight segments between corners, so fewer than two corners give 0, and corners
    /// (0,0,0), (3,0,0), (3,0,4) give 3 + 4 = 7.
    /// </summary>
    public static float GetPathLength(NavMeshPath path) {
        float lng = 0.0f;
        for (int i = 1; i < path.corners.Length; ++i) {
            lng += Vector3.Distance(path.corners[i - 1], path.corners[i]);
        }
        return lng;
    }

    /// <summary>
    /// Once a second the owner picks the nearest live, non-reviving motor and records whether a
    /// complete navmesh path reaches it.
    /// </summary>
    IEnumerator changePath() {
        while (isAlive) {
            if (photonView.isMine) {
                // Reset each pass so every motor competes afresh.
                max = Mathf.Infinity;
                imax = Mathf.Infinity;
                player = null;
                isInvalid = false;
                foreach (CharacterMotor motor in ingameManager.CharacterMotors) {
                    if (motor.IsAlive && !motor.isRevive) {
                        path.ClearCorners();
                        offpath = false;
                        // Area mask -1 allows all navmesh areas.
                        if (NavMesh.CalculatePath(transform.position, motor.transform.position, -1, path)) {
                            if (path.status == NavMeshPathStatus.PathComplete) {
                                pathdist = GetPathLength(path);
                                if (pathdist < max) {
                                    max = pathdist;
                                    player = motor;
                                    playerPath = path;
                                    newpath = true;
                                    // Swapping buffers keeps the accepted path intact while later
                                    // motors are tested.
                                    nid = (nid + 1) % 2;
                                    path = paths[nid];
                                    isInvalid = false;
                                }
                            }
                            else {
                                offpath = true;
                                isPartal = true;
                            }
                        }
                        else {
                            offpath = true;
                        }
                        // Straight-line distance competes in the same max as path lengths. An
                        // unreachable motor 8 units away beats a reachable one with a 12 unit path
                        // and sets isInvalid, so isInvalid follows whichever candidate won last.
                        if (offpath) {
                            dist = Vector3.Distance(motor.transform.position, transform.position);
                            if (dist < max) {
                                max = dist;
                                player = motor;
                                invalidPos = motor.transform.position;
                                isInvalid = true;
                                newpath = false;
                            }
                        }
                    }
                }
                // Ownership moves to the chosen player's client, which then runs the isMine
                // branches for this bot.
                if (player && player.photonView.ownerId != photonView.ownerId) {
                    photonView.TransferOwnership(player.photonView.ownerId);
                }
                // BotsInvalid mirrors isInvalid, and addedInvalid prevents repeated adds or
                // removes.
                if (isInvalid) {
                    if (!addedInvalid) {
                        botManager.BotsInvalid.Add(transform);
                        addedInvalid = true;
                    }
                }
                else {
                    if (addedInvalid) {
                        botManager.BotsInvalid.Remove(transform);
                        addedInvalid = false;
                    }
                }
            }
            yield return w1;
        }
    }

    /// <summary>
    /// Every 0.1 s keeps the agent on only for an owner with a reachable target, then applies new
    /// paths and triggers attacks and idle sounds.
    /// </summary>
    IEnumerator waitUpdate() {
        while (isAlive) {
            if (photonView.isMine && !isInvalid) {
                if (!nma.enabled) {
                    nma.enabled = true;
                }
            }
            else if (nma.enabled) {
                nma.enabled = false;
            }
            yield return w01;
            // This runs after the wait, so a target chosen by changePath is acted on within 0.1 s.
            if (player) {
                pos = player.transform.position;
                pos.y = transform.position.y;
                // Horizontal distance only, because the target's height is flattened to the bot's
                // own.
                max = Vector3.Distance(pos, transform.position);
                // A client whose own player is the target takes ownership, so that client drives
                // the bot.
                if (player.isMyPlayer && !photonView.isMine) {
                    photonView.TransferOwnership(player.photonView.ownerId);
                }
                if (photonView.isMine) {
                    // Each new path goes to the agent once; clearing newpath stops repeats.
                    if (nma.enabled && newpath) {
                        nma.SetPath(playerPath);
                        newpath = false;
                    }
                    // Melee range scales with size, e.g. size 2 gives 2.4 units; AttackPhoton sets
                    // AttackTimer 0.5 s ahead, so the attack cannot fire every tick.
                    if (max < 1.2f * size && AttackTimer < Time.time) {
                        photonView.RPC("AttackPhoton", PhotonTargets.All);
                    }
                }
                // Plays idle clip 3 or 4 (integer Range excludes the top) within 40 units, with
                // random 3–15 s gaps. Indices 0 to 6 are used across this class, so Sounds needs
                // at least seven clips.
                if (max < 40 && soundTimer < Time.time) {
                    audioSource.clip = Sounds[Random.Range(3, 5)];
                    audioSource.Play();
                    soundTimer = Time.time + Random.Range(3f, 15f);
                }
            }
        }
     }

    void LateUpdate() {
        if (isAlive) {
            // Hit recoil in spineR eases toward identity at rate 3 per second; it is applied after
            // animation, so the spine bends and then settles.
            spineR = Quaternion.Lerp(spineR, Quaternion.identity, Time.deltaTime * 3);
            Spine.rotation *= spineR;
        }
        // Without a complete path, the bot is moved by hand toward the target position from the
        // last changePath pass.
        if (isInvalid && isAlive) {
            // Direction uses lastPos before x and z are resynced to the real position, with y kept
            // from the previous frame.
            relativePos = invalidPos - lastPos;
            lastPos.x = transform.position.x;
            lastPos.z = transform.position.z;
            // Advances at agent speed, e.g. speed 3 at 0.02 s per frame moves 0.06 units.
            lastPos += relativePos.normalized * nma.speed * Time.deltaTime;
            pos = lastPos;
            // Casts from 2 units above, down 20 units, at most every 0.1 s; the offset to the hit
            // point is cached and reused between rays.
            if (RTime < Time.time) {
                rayed = Physics.Raycast(lastPos + Vector3.up * 2, Vector3.down, out hit, 20f, layerMask.value);
                if (rayed) {
                    addpy = hit.point.y - pos.y;
                }
                RTime = Time.time + 0.1f;
            }
            if (rayed) {
                pos.y += addpy;
            }
            else {
                // With no ground found, height drifts toward the target's height at 3 units per
                // second.
                if (invalidPos.y > lastPos.y) {
                    lastPos.y += Time.deltaTime * 3;
                }
                else {
                    lastPos.y -= Time.deltaTime * 3;
                }
                pos = lastPos;
            }
            transform.position = pos;
            // Flattening keeps the turn around the vertical axis only.
            relativePos.y = 0;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(relativePos, Vector3.up), Time.deltaTime * 3);
        }
        else {
            // Keeping lastPos current means manual movement starts from the real position when it
            // switches on.
            lastPos = transform.position;
        }
    }

    [PunRPC]
    public void AttackPhoton(PhotonMessageInfo info) {
        // Runs on every client. It plays attack clip 0–2, fires trigger Attack0 or Attack1, sets a
        // 0.5 s attack cooldown and pushes the next idle sound back.
        audioSource.clip = Sounds[Random.Range(0, 3)];
        audioSource.Play();
        animator.SetTrigger("Attack" + Random.Range(0, 2));
        AttackTimer = Time.time + 0.5f;
        soundTimer = Time.time + Random.Range(3f, 15f);
    }

    // Attack function
    public void Attack() {
        // Only the owner resolves the hit. A candidate must be within a vertical band of its
        // height scale plus bot size and must beat max, which is not reset here and holds
        // waitUpdate's last distance.
        if (photonView.isMine) {
            foreach (CharacterMotor motor in ingameManager.CharacterMotors) {
                if (motor.IsAlive && !motor.isRevive) {
                    pos = motor.transform.position;
                    if (Mathf.Abs(pos.y - transform.position.y) < motor.transform.localScale.y + size) {
                        pos.y = transform.position.y;
                        dist = Vector3.Distance(pos, transform.position);
                        if (dist < max) {
                            max = dist;
                            player = motor;
                        }
                    }
                }
            }

            // The hit lands within 1.2 × size, and instantiation data index 1 goes as the attacker
            // id.
            if (player && max < 1.2f * size) {
                player.photonView.RPC("OnHitPhoton", PhotonTargets.All, hitpos, Damage, photonView.instantiationData[1]);
            }
        }
    }

    /// <summary>
    /// Three seconds after death, shrinks the hips bone to zero in 0.5 s and leaves steam there,
    /// scaled to the bot; the owner then removes the networked object.
    /// </summary>
    IEnumerator Destroyer() {
        yield return new WaitForSeconds(3);
        Transform center = animator.GetBoneTransform(HumanBodyBones.Hips);
        center.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutBack);
        yield return new WaitForSeconds(0.5f);
        Transform smoke = Instantiate(Resources.Load<GameObject>("FX_Steam")).transform;
        smoke.position = center.position;
        smoke.localScale = transform.localScale;
        smoke.gameObject.SetActive(false);
        smoke.gameObject.SetActive(true);
        if (photonView.isMine) {
            photonView.TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(photonView);
        }
    }

    //call OnHit function
    [PunRPC]
    public void OnHitPhoton(Vector3 hitpoint, float Damage,int AttackerOwnerId, PhotonMessageInfo info) {
        // Runs on every client, so Health drops the same way everywhere; hitpoint is an offset
        // from the bot's position.
        Pool.Spawn(0, hitpoint + transform.position);
        List<CharacterMotor> motors = IngameManager.instance.CharacterMotors;
        // Recoil rotation fed to the spine and faded out in LateUpdate.
        spineR = Quaternion.Euler(-13.84f, 31.037f, -8.191f);
        Health -= Damage;
        // Damage numbers, and the health bar for large bots, appear only on the attacker's client.
        if (AttackerOwnerId == PhotonNetwork.player.ID) {
            GuiManager.instance.ShowDamage(Damage.ToString(), transform, hitpoint);
            if (size > 1.01f) {
                GuiManager.instance.ShowTreeHealth(Health / MaxHealth, transform, transform.position + Vector3.up * 1.5f);
            }
        }
        // The isAlive check prevents a second death. Only the owner sends OnDeadPhoton, buffered
        // so clients that join later also see the bot dead.
        if (Health <= 0 && isAlive) {
            if (photonView.isMine) {
                photonView.RPC("OnDeadPhoton", PhotonTargets.AllBuffered, hitpoint, AttackerOwnerId);
            }
            int myid = -1;
            if (CharacterMotor.myPlayer) {
                myid = CharacterMotor.myPlayer.GetMyID();
            }
            // Kill credit and a potion go to the local player only when its id matches the
            // attacker; -1 means there is no local player.
            if (AttackerOwnerId == myid) {
                KillCounterGui.Add();
                CharacterMotor.myPlayer.AddPotion();
            }
        }
    }

    [PunRPC]
    public void OnDeadPhoton(Vector3 hitpoint, int senderID, PhotonMessageInfo info) {
        // Stops the agent and clears isAlive, which also ends the coroutines and manual movement.
        nma.enabled = false;
        audioSource.clip = Sounds[Random.Range(5, 7)];
        audioSource.Play();
        animator.SetBool("Death", true);
        isAlive = false;
        BotManager.instance.UnRegistBot(this);
        IngameManager.instance.CharacterAim.Remove(AimTransform);
        // The collider becomes solid and slightly thinner, and the rigidbody becomes dynamic, so
        // the body falls under physics.
        CapsuleCollider col = GetComponent<CapsuleCollider>();
        col.radius *= 0.9f;
        col.isTrigger = false;
        Rigidbody ri = GetComponent<Rigidbody>();
        ri.isKinematic = false;
        ri.useGravity = true;
        List<CharacterMotor> motors = IngameManager.instance.CharacterMotors;
        // The first motor whose id matches the killer decides the direction: an impulse of 5 at
        // the hit point pushes the body away from it.
        for (int i = 0; i < motors.Count; i++) {
            if (motors[i].GetMyID() == senderID) {
                Vector3 toAttacker = motors[i].transform.position - transform.position;
                ri.AddForceAtPosition(-toAttacker.normalized * 5, hitpoint, ForceMode.Impulse);
                break;
            }
        }
        // Removal follows after Destroyer's delays.
        StartCoroutine(Destroyer());
    }

    /// <summary>
    /// Every 4 s the owner toggles the first closed door within 3.5 units; the break limits this to
    /// one door per pass.
    /// </summary>
    IEnumerator DoorOpener() {
        while (isAlive) {
            yield return w4;
            if (photonView.isMine) {
                foreach (Transform doortr in ingameManager.closedDoors) {
                    if (Vector3.Distance(doortr.position, transform.position) < 3.5) {
                        doortr.GetComponent<DoorScript>().ChangeState();
                        break;
                    }
                }
            }
        }
    }
}
