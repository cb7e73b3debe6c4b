// Stand-in for UnityEngine.Object: identity, null-when-destroyed comparison, Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id;
        internal string m_name = "";
        internal bool destroyed;
        internal bool pendingDestroy;

        public string name
        {
            get { return this is Component c && c.go is not null ? c.go.m_name : m_name; }
            set
            {
                if (this is Component c && c.go is not null)
                {
                    c.go.m_name = value;
                }
                else
                {
                    m_name = value;
                }
            }
        }

        /// <summary>
        /// Unity gives each object its ID when the object is created, but here the ID is given on
        /// first request and counts up from 1, so IDs follow the order of GetInstanceID,
        /// GetHashCode or ToJson calls rather than the order of creation.
        /// </summary>
        public int GetInstanceID()
        {
            if (id == 0)
            {
                id = ++nextId;
            }
            return id;
        }

        public override int GetHashCode() => GetInstanceID();

        public override bool Equals(object other)
        {
            if (other is not null && other is not Object)
            {
                return false;
            }
            return this == (Object)other;
        }

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool x = Dead(a), y = Dead(b);
            return x || y ? x && y : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object exists) => !Dead(exists);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go is not null)
            {
                go.tr.root.go.ddol = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = Engine.FindAll<T>();
            return all.Count > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>().ToArray();

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
    }
}
