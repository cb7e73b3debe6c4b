/*
 * Moves train cars around the TrainManager loop by time from Photon's server clock, so every
 * client places them from the same clock. Each car keeps its starting distance behind the first
 * car. It is placed between track points half its length ahead and behind, and faces along that
 * chord.
 */
using UnityEngine;

public class TrainScript : MonoBehaviour
{

    [SerializeField] TrainManager trainManager;

    [SerializeField] IngameManager ingameManager;
    int startTime;

    [SerializeField] float speed = 20;

    [SerializeField] Transform[] trains;
    [SerializeField] float[] bdists;
    [SerializeField] float[] followdists;
    float dist;

    Vector3 frontPoint;
    Vector3 rearPoint;

    Vector3 relativePos;

    float frontDist;
    float rearDist;

    float adist;

    [SerializeField] Transform[] Wheels;
    [SerializeField] float WheelSpeed = 2;

    // Start is called before the first frame update
    void Start()
    {
        // Follow gaps are the straight-line distances to car 0 at start and replace any inspector
        // values; car 0 gets 0.
        followdists = new float[trains.Length];
        for (int i = 1; i < trains.Length; i++)
        {
            followdists[i] += Vector3.Distance(trains[0].position, trains[i].position);
        }
        ingameManager = IngameManager.instance;
    }

    void LateUpdate()
    {
        // speed is seconds per lap: with speed 20 and 30 s elapsed, 1.5 % 1 = 0.5, which puts the
        // lead point halfway round the loop.
        dist = ((PhotonNetwork.ServerTimestamp - ingameManager.StartTime) / 1000.0f / speed) % 1f * (trainManager.allDistance);

        for (int i = 0; i < trains.Length; i++)
        {

            // bdists holds each car's length and needs an entry for every car.
            frontDist = dist - followdists[i] + bdists[i] / 2;
            if (frontDist < 0)
            {

                // Example: dist 5, gap 12 and length 8 give a front of -3 and a rear of -11, which
                // wrap to allDistance - 3 and allDistance - 11.
                frontDist = trainManager.allDistance + frontDist;
            }
            // Only frontDist can pass the loop length, because it adds half the car length.
            if (trainManager.allDistance < frontDist)
            {
                frontDist -= trainManager.allDistance;
            }

            rearDist = dist - bdists[i] / 2 - followdists[i];
            if (rearDist < 0)
            {

                rearDist = trainManager.allDistance + rearDist;
            }


            frontPoint = trainManager.GetPoint(frontDist);
            rearPoint = trainManager.GetPoint(rearDist);

            relativePos = frontPoint - rearPoint;
            trains[i].rotation = Quaternion.LookRotation(relativePos, Vector3.up);
            trains[i].position = Vector3.Lerp(frontPoint, rearPoint, 0.5f);
        }
        for (int i = 0; i < Wheels.Length; i++)
        {
            // Wheels turn WheelSpeed degrees per second about local z, whatever the train's speed.
            Wheels[i].localRotation *= Quaternion.Euler(0, 0, Time.deltaTime * WheelSpeed);
        }
    }
}
