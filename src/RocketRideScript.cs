/*
 * Runs rocket ride mode, the saved Mode 2. It keeps a score in ModeText and shows a new-record
 * marker, spawns a networked rocket every SpawnTime seconds, kills the local player below deathY,
 * and moves a fixed set of boxes along the x axis as the player advances. In any other mode, Awake
 * destroys the mode's objects and this object. The static instance lets other code call AddScore
 * without holding a reference.
 */
using CoverShooter;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RocketRideScript : MonoBehaviour
{
    public GameObject[] RocketRideObjects;

    public GameObject Rocket;

    public int score = 0;

    public Text ModeText;

    public GameObject NewRecordText;

    public float deathY = 1.85f;

    public Transform Player;

    public Transform[] Boxes;

    private static RocketRideScript instance;

    private Vector3 BoxStart;

    public float SpawnTime = 1;

    public Actor actor;

    private Vector3 playerPos;

    int lastcid;

    int firstid;

    Vector3 VB;

    Transform Box;

    public static void AddScore()
    {
        // Does nothing when no instance is alive, as in other modes where it was destroyed.
        if (instance)
        {
            instance._AddScore();
        }
    }

    public void _AddScore()
    {
        score++;
        ModeText.text = score + " Score";
        // Reads the saved record but never writes it here; the marker turns on once score exceeds
        // it.
        if (SaveSystem.GetInt("rocketrecord", 0) < score)
        {
            NewRecordText.SetActive(true);
        }
    }

    private void Awake()
    {
        // Boxes[0]'s starting position anchors the layout, so Boxes must not be empty.
        BoxStart = Boxes[0].transform.position;
        instance = this;
        int mode = PlayerPrefs.GetInt("Mode", 1);
        if (mode == 2)
        {
            ModeText.gameObject.SetActive(true);
            ModeText.text = "0 Score";
            StartCoroutine(SpawnRocket());
        }
        else
        {
            GameObject[] rocketRideObjects = RocketRideObjects;
            for (int i = 0; i < rocketRideObjects.Length; i++)
            {
                Destroy(rocketRideObjects[i]);
            }

            Destroy(gameObject);
        }
    }

    private IEnumerator SpawnRocket()
    {
        while (true)
        {
            // Waits before each spawn, so the first rocket appears after SpawnTime seconds;
            // SpawnTime is read on each pass, so a change applies to the next wait.
            yield return new WaitForSeconds(SpawnTime);
            // PhotonNetwork.Instantiate creates the "RpgBullet" resource over the network at a
            // fixed point and rotation; the projectile is then set to travel along negative x.
            GameObject rocket = PhotonNetwork.Instantiate("RpgBullet", new Vector3(79.688f, -7.209f, 385.15f),
                Quaternion.Euler(-180f, 90f, 0f), 0);
            Projectile projectile = rocket.GetComponent<Projectile>();
            projectile.RocketRideMode = true;
            projectile.Direction = new Vector3(-1f, 0f, 0f);
            projectile.actor = actor;
            rocket.SetActive(true);
        }
    }

    private void Update()
    {
        playerPos = IngameManager.myPlayer.position;
        if (playerPos.y < deathY)
        {
            // Deals 2000 damage every frame the player is below deathY, with the attacker flag set
            // to false.
            IngameManager.myPlayer.GetComponent<CharacterHealth>().Deal(2000f, AttackerisMyPlayer: false, -1);
        }

        // Cells are 20 units long, counted along negative x from BoxStart: a player at BoxStart.x
        // - 45 gives ceil(45 / 20) = 3.
        int cellIndex = Mathf.CeilToInt((BoxStart.x - playerPos.x) / 20f);
        // The boxes are moved only when the cell changes and the player is not behind the start.
        if (cellIndex != lastcid && 0 <= cellIndex)
        {
            int boxCount = Boxes.Length;
            for (int i = 0; i < boxCount; i++)
            {
                // Rotating the index by cellIndex keeps each box in its place: with 4 boxes at
                // cell 3, i = 0 takes box 3 to offset 1 and i = 1 takes box 0 to offset 2.
                Box = Boxes[(i + cellIndex) % boxCount];
                VB = BoxStart;
                // Offsets start boxCount / 2 cells behind the current cell, so with 4 boxes at
                // cell 3 they cover cells 1 to 4.
                int offset = cellIndex - boxCount / 2 + i;
                if (offset < 0)
                {
                    // A cell before the start has no place, so its box is parked 200 units below.
                    VB.y -= 200f;
                    Box.position = VB;
                }
                else
                {
                    VB.x -= 20 * offset;
                    // Sets the name to "1" only when the box actually jumps by more than a unit,
                    // not when it is already in place.
                    if (Mathf.Abs(Box.position.x - VB.x) > 1f)
                    {
                        Box.name = "1";
                    }

                    Box.position = VB;
                }
            }
        }

        // Stored even when negative, so crossing back past the start still counts as a cell change
        // later.
        lastcid = cellIndex;
    }
}
