/*
 * Moves the object Speed units per second along Direction, whose length also scales the speed, and
 * removes it once LifeTime seconds have passed. Networked copies are removed through
 * PhotonNetwork, and only by the owner. _dieTime is pushed to float.MaxValue so the removal runs
 * just once.
 */
using UnityEngine;

namespace CoverShooter
{
    public class Projectile : MonoBehaviour
    {
        public bool RocketRideMode;
        public Vector3 Direction = Vector3.forward;
        public Actor actor;

        [Tooltip("Units per second along Direction.")]
        public float Speed = 10;

        [Tooltip("Seconds before the projectile removes itself.")]
        public float LifeTime = 30;

        private float _dieTime;

        void Start()
        {
            _dieTime = Time.time + LifeTime;
        }

        void Update()
        {
            transform.position += Direction * (Speed * Time.deltaTime);

            if (Time.time >= _dieTime)
            {
                _dieTime = float.MaxValue;
                PhotonView view = GetComponent<PhotonView>();
                if (!view)
                {
                    Destroy(gameObject);
                }
                else if (view.isMine)
                {
                    PhotonNetwork.Destroy(gameObject);
                }
            }
        }
    }
}
