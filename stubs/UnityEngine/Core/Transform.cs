// Stand-in for UnityEngine's Transform and RectTransform: hierarchy, local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition
        {
            get { return lp; }
            set { lp = value; }
        }

        public Quaternion localRotation
        {
            get { return lr; }
            set { lr = value; }
        }

        public Vector3 localScale
        {
            get { return ls; }
            set { ls = value; }
        }

        public Vector3 position
        {
            get { return par is null ? lp : par.TransformPoint(lp); }
            set { lp = par is null ? value : par.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return par is null ? lr : Mul(par.rotation, lr); }
            set { lr = par is null ? value : Mul(Inv(par.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return lr.eulerAngles; }
            set { lr = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Parent scales are multiplied per axis without regard to rotation, whereas Unity's
        /// lossyScale takes parent rotation into account; SetParent with worldPositionStays divides
        /// by this value, so the two results differ only when a parent is rotated and scaled
        /// unevenly.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (par is null)
                {
                    return ls;
                }
                var p = par.lossyScale;
                return new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z);
            }
        }

        public Vector3 forward => Rot(rotation, Vector3.forward);

        public Vector3 TransformPoint(Vector3 position)
        {
            var v = Rot(lr, new Vector3(position.x * ls.x, position.y * ls.y, position.z * ls.z));
            v = new Vector3(v.x + lp.x, v.y + lp.y, v.z + lp.z);
            return par is null ? v : par.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var q = par is null ? position : par.InverseTransformPoint(position);
            var v = Rot(Inv(lr), new Vector3(q.x - lp.x, q.y - lp.y, q.z - lp.z));
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public void Rotate(Vector3 eulers) => lr = Mul(lr, Quaternion.Euler(eulers));

        public Transform parent
        {
            get { return par; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par) || destroyed)
            {
                return;
            }
            for (var a = p; a is not null; a = a.par)
            {
                if (ReferenceEquals(a, this))
                {
                    return;
                }
            }
            var wp = position;
            var wr = rotation;
            var ws = lossyScale;
            bool was = go.activeInHierarchy;
            Engine.Cut(par?.kids, this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var s = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
            }
            if (!go.live)
            {
                return;
            }
            if (p is not null && !p.go.live)
            {
                if (was)
                {
                    Engine.Deactivate(go);
                }
                Engine.SetLive(go, false);
                return;
            }
            bool now = go.activeInHierarchy;
            if (was != now)
            {
                if (now)
                {
                    Engine.Activate(go);
                }
                else
                {
                    Engine.Deactivate(go);
                }
            }
        }

        public Transform root => par is null ? this : par.root;

        public int childCount => kids.Count;

        /// <summary>
        /// An index out of range throws List's ArgumentOutOfRangeException here, while Unity throws
        /// a UnityException reporting the child as out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.m_name == part);
                if (t is null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // In Unity a root transform is reordered among the scene's root objects, but here a
            // call on a root does nothing.
            if (par is null)
            {
                return;
            }
            Engine.Cut(par.kids, this);
            par.kids.Insert(index < 0 ? 0 : index > par.kids.Count ? par.kids.Count : index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < kids.Count; i++)
            {
                yield return kids[i];
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        static Quaternion Inv(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n == 0f ? Quaternion.identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Anchors, pivot and sizeDelta are ignored here: the value is simply the x and y of
        /// localPosition, whereas in Unity it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(lp.x, lp.y); }
            set { lp = new Vector3(value.x, value.y, lp.z); }
        }
    }
}
