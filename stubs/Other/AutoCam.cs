// Stand-in for Standard Assets' AutoCam (UnityStandardAssets.Cameras): a camera rig that follows and turns with its Target.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class AutoCam : MonoBehaviour
    {
        public float MoveSpeed = 3f, TurnSpeed = 1f;

        public Transform Target { get; set; }

        void LateUpdate()
        {
            if (Target == null)
            {
                return;
            }
            transform.position = Vector3.Lerp(transform.position, Target.position, Time.deltaTime * MoveSpeed);
            var forward = Target.forward;
            forward.y = 0f;
            if (forward.x != 0f || forward.z != 0f)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * TurnSpeed);
            }
        }
    }
}
