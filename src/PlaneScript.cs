/*
 * Moves an object forward from a start point fixed on the first frame that StartTime is non-zero.
 * The position is recomputed from elapsed server time each frame rather than accumulated. Without
 * a local player, it calls the jump once the object passes local z 217.
 */
using UnityEngine;
using CoverShooter;

public class PlaneScript : MonoBehaviour {

    private PhotonView photonView;
    public float speed = 3f;
    private Vector3 StartPos;
    private bool started;
    // Use this for initialization
    void Start () {
        photonView = GetComponent<PhotonView>();
    }
    
    // Update is called once per frame
    void Update () {
        if(IngameManager.instance.StartTime != 0)
        {
            if (!started)
            {
                started = true;
                // The root's yaw comes from IngameManager's RandomNum; in offline mode the object
                // is also moved 100 units forward locally.
                transform.root.rotation = Quaternion.Euler(0, IngameManager.instance.RandomNum, 0);
                if (PhotonNetwork.offlineMode)
                {
                    transform.localPosition += new Vector3(0, 0, 100);
                }
                StartPos = transform.position;
            }
            // Milliseconds become seconds and are divided by 0.04, so speed 3 covers 75 units per
            // second; 2000 ms elapsed gives 150 units.
            transform.position = StartPos + transform.forward * speed * (PhotonNetwork.ServerTimestamp - IngameManager.instance.StartTime) / 1000 / 0.04f;
            if (!IngameManager.myPlayer)
            {
                if(transform.localPosition.z > 217f)
                {
                    IngameManager.instance.JumpBtnPress();
                }
            }
        }
    }
}
