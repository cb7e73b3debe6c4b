// Stand-in for Unity's serializer as Instantiate uses it: hierarchy clone, field copy rules, remapping of inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> serFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool posed, Vector3 pos, Quaternion rot)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var src = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src is null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            var root = CloneTree(src, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && c is not Transform)
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            root.m_name = src.m_name + "(Clone)";
            var t = root.tr;
            if (parent is not null)
            {
                t.SetParent(parent, false);
            }
            else if (!posed)
            {
                t.position = src.tr.position;
                t.rotation = src.tr.rotation;
            }
            if (posed)
            {
                t.position = pos;
                t.rotation = rot;
            }
            if (parent is null || parent.go.live)
            {
                Engine.GoLive(root);
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var st = src.tr;
            var go = new GameObject(src.m_name, false, st is RectTransform);
            go.self = src.self;
            go.m_tag = src.m_tag;
            go.layer = src.layer;
            var t = go.tr;
            t.lp = st.lp;
            t.lr = st.lr;
            t.ls = st.ls;
            if (st is RectTransform sr)
            {
                ((RectTransform)t).sizeDelta = sr.sizeDelta;
            }
            map[src] = go;
            map[st] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform)
                {
                    continue;
                }
                var n = (Component)New(c.GetType());
                n.go = go;
                if (n is Behaviour b)
                {
                    b.m_enabled = ((Behaviour)c).m_enabled;
                }
                go.comps.Add(n);
                map[c] = n;
            }
            foreach (var k in st.kids)
            {
                var child = CloneTree(k.go, map);
                child.tr.par = t;
                t.kids.Add(child.tr);
            }
            return go;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in CopyFieldsOf(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            // A null stays null in the clone here, even for a [Serializable] class field, while
            // Unity's serializer does not keep null for such fields and gives the clone a new
            // default instance instead.
            if (v is null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var m) ? m : o;
            }
            var t = v.GetType();
            if (v is Delegate del && del.Target is Object target && map.TryGetValue(target, out var to) && del.GetInvocationList().Length == 1)
            {
                return Delegate.CreateDelegate(t, to, del.Method);
            }
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10)
            {
                return v;
            }
            if (v is Array a)
            {
                if (a.Rank != 1)
                {
                    return a.Clone();
                }
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                }
                return r;
            }
            if (t.IsGenericType)
            {
                var g = t.GetGenericTypeDefinition();
                if (g == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var e in (IList)v)
                    {
                        l.Add(Copy(e, map, depth + 1));
                    }
                    return l;
                }
                if (g == typeof(Dictionary<,>))
                {
                    var d = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in (IDictionary)v)
                    {
                        d.Add(e.Key, Copy(e.Value, map, depth + 1));
                    }
                    return d;
                }
            }
            if (t.IsValueType || Custom(t))
            {
                var r = New(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }

        static bool Custom(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        static bool Core(Type k) => k == null || k == typeof(object) || k == typeof(ValueType) || k == typeof(Object) || k == typeof(Component)
            || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject) || k == typeof(Transform) || k == typeof(RectTransform);

        internal static bool Serialized(FieldInfo f) => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        internal static bool SerType(Type t, bool inner = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsPointer)
            {
                return false;
            }
            if (t.IsArray)
            {
                return !inner && t.GetArrayRank() == 1 && SerType(t.GetElementType(), true);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return !inner && SerType(t.GetGenericArguments()[0], true);
            }
            return Custom(t) || (t.IsValueType && t.Assembly == Stubs);
        }

        static FieldInfo[] CopyFieldsOf(Type t) => FieldsOf(t, copyFields, f => f.DeclaringType.Assembly == Stubs || (Serialized(f) && SerType(f.FieldType)));

        internal static FieldInfo[] SerFieldsOf(Type t) => FieldsOf(t, serFields, f => Serialized(f) && SerType(f.FieldType));

        static FieldInfo[] FieldsOf(Type t, Dictionary<Type, FieldInfo[]> cache, Func<FieldInfo, bool> keep)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(t, out var fs))
                {
                    var list = new List<FieldInfo>();
                    for (var k = t; !Core(k); k = k.BaseType)
                    {
                        list.InsertRange(0, Array.FindAll(k.GetFields(Declared), f => keep(f)));
                    }
                    cache[t] = fs = list.ToArray();
                }
                return fs;
            }
        }
    }
}
