using CoverShooter;
using UnityEngine;

public class LobbyMiniMap : MonoBehaviour
{

    ThirdPersonCamera tpc;
    [SerializeField]
    Transform Arrow;
    Vector3 rotation = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        tpc = IngameManager.instance.Camera;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (tpc.Target)
        {
            // The arrow's z rotation is the negated target yaw, turning the yaw into screen
            // rotation on the minimap.
            rotation.z = -tpc.Target.transform.rotation.eulerAngles.y;
            Arrow.rotation = Quaternion.Euler(rotation);
        }
    }
}
