/*
 * Turns a bot toward the last threat position given through setThreat; CharacterMotor adds this
 * component to bots in Awake. The threat is dropped once the motor dies and stays dropped until
 * setThreat is called again.
 */
using UnityEngine;

namespace CoverShooter
{
    public class FighterBrain : MonoBehaviour
    {
        [Tooltip("How fast the bot turns toward a threat.")]
        public float TurnSpeed = 6;

        public Vector3 ThreatPosition;

        private bool _hasThreat;
        private CharacterMotor _motor;

        void Awake()
        {
            _motor = GetComponent<CharacterMotor>();
        }

        public void setThreat(Actor threat, Vector3 position, Cover cover)
        {
            ThreatPosition = position;
            _hasThreat = true;
        }

        void Update()
        {
            if (!_hasThreat)
            {
                return;
            }

            if (_motor && !_motor.IsAlive)
            {
                _hasThreat = false;
                return;
            }

            Vector3 direction = ThreatPosition - transform.position;
            direction.y = 0;
            // Stops when the threat is within 0.1 units in the ground plane (squared distance
            // below 0.01), where LookRotation would have almost no direction to use.
            if (direction.x * direction.x + direction.z * direction.z < 0.01f)
            {
                return;
            }

            // Moves each frame by a fraction of deltaTime times TurnSpeed, about 0.1 at 60 fps
            // with speed 6.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction, Vector3.up), Time.deltaTime * TurnSpeed);
        }
    }
}
