// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider and CapsuleCollider: shapes in world space for the physics queries (no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null)
                    {
                        return r;
                    }
                }
                return null;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Abs(transform.lossyScale));

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center + e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? -e.x : e.x, (i & 2) != 0 ? -e.y : e.y, (i & 4) != 0 ? -e.z : e.z)));
            }
            return b;
        }

        internal virtual bool RayHit(Ray ray, out float distance)
        {
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max;
            float tmin = 0f, tmax = float.PositiveInfinity;
            distance = 0f;
            if (b.Contains(ray.origin))
            {
                return false;
            }
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo[i] || o > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            distance = tmin;
            return true;
        }

        internal virtual bool Overlaps(Vector3 point, float radius)
        {
            return (bounds.ClosestPoint(point) - point).sqrMagnitude <= radius * radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Raycasts and overlaps test this world-aligned box around the rotated corners. A rotated
        /// box therefore reaches farther here than in Unity, which tests the oriented box.
        /// </summary>
        public override Bounds bounds => BoxBounds(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get
            {
                Vector3 s = Abs(transform.lossyScale);
                return radius * Math.Max(s.x, Math.Max(s.y, s.z));
            }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));

        internal override bool RayHit(Ray ray, out float distance)
        {
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            return q > 0f && disc >= 0f && distance >= 0f;
        }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            float r = radius + WorldRadius;
            return (WorldCenter - point).sqrMagnitude <= r * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = Abs(transform.lossyScale);
            float axisScale = s[direction];
            s[direction] = 0f;
            r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            axis = transform.rotation * axis * Math.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center);
            a = c - axis;
            b = c + axis;
        }

        /// <summary>
        /// With no RayHit override, raycasts against a capsule test this enclosing box. Unity tests
        /// the rounded capsule itself.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                Bounds box = new Bounds(a, Vector3.one * (2f * r));
                box.Encapsulate(b - Vector3.one * r);
                box.Encapsulate(b + Vector3.one * r);
                return box;
            }
        }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
            return (a + ab * t - point).sqrMagnitude <= (r + radius) * (r + radius);
        }
    }
}
