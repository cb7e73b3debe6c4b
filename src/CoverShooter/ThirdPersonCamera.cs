/*
 * Places the camera in LateUpdate, after characters have moved. It is pitched by Vertical, turned
 * to the target's yaw, and pulled back Distance from a pivot Height above the feet. For example,
 * pitch 0, Height 1.8 and Distance 4 put it 4 units behind the target and 1.8 units up.
 */
using UnityEngine;

namespace CoverShooter
{
    public class ThirdPersonCamera : MonoBehaviour
    {
        [Tooltip("Character the camera follows.")]
        public CharacterMotor Target;

        [Tooltip("Is the camera spectating another character.")]
        public bool isKillCam;

        public bool IsCrosshairEnabled = true;

        [Tooltip("Distance behind the pivot.")]
        public float Distance = 4;

        [Tooltip("Height of the pivot above the target's feet.")]
        public float Height = 1.8f;

        [Tooltip("Pitch of the camera in degrees.")]
        public float Vertical = 10;

        void LateUpdate()
        {
            if (!Target)
            {
                return;
            }

            Transform target = Target.transform;
            transform.rotation = Quaternion.Euler(Vertical, target.eulerAngles.y, 0);
            transform.position = target.position + Vector3.up * Height - transform.forward * Distance;
        }
    }
}
