/*
 * Treats a closed loop of waypoints as a path indexed by distance travelled: Start stores
 * cumulative distances, and GetPoint interpolates between the two waypoints that bracket a
 * distance.
 */
using UnityEngine;

public class TrainManager : MonoBehaviour
{
    [SerializeField] Transform[] WayPoint;
    float[] Distances;


    public float allDistance = 0;

    // Use this for initialization
    void Start()
    {
        // Example: segments 10 and 20 with a closing segment of 30 give Distances {0, 10, 30, 60}
        // and allDistance 60.
        Distances = new float[WayPoint.Length + 1];
        Distances[0] = 0;
        for (int i = 0; i < WayPoint.Length - 1; i++)
        {
            allDistance += Vector3.Distance(WayPoint[i].position, WayPoint[i + 1].position);
            Distances[i + 1] = allDistance;
        }
        allDistance += Vector3.Distance(WayPoint[WayPoint.Length - 1].position, WayPoint[0].position);
        Distances[WayPoint.Length] = allDistance;
    }

    public Vector3 GetPoint(float dist)
    {
        int target = 1;

        for (int i = 1; i < Distances.Length; i++)
        {
            if (Distances[i] >= dist)
            {
                // GetPoint(25) stops at i = 2 because 30 >= 25, so target is 1 and d = (25 - 10) /
                // 20 = 0.75.
                target = i - 1;
                break;
            }
        }
        float d = (dist - Distances[target]) / (Distances[target + 1] - Distances[target]);

        // The modulo makes the closing segment end at waypoint 0.
        Vector3 pos = WayPoint[target].position + (WayPoint[(target + 1) % WayPoint.Length].position - WayPoint[target].position) * d;
        return pos;
    }


    void Update()
    {

    }
}
