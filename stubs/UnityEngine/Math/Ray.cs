// Stand-in for UnityEngine's Ray (origin, normalized direction) and RaycastHit (what a physics query reports).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;

        public override string ToString() => "Origin: " + origin + ", Dir: " + direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        internal Collider m_Collider;

        public Collider collider => m_Collider;
        /// <summary>
        /// This gives the collider's transform. Unity returns the attached Rigidbody's transform
        /// when one exists.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }
}
