// Stand-in for UnityEngine.GameObject: components, activation, tag/layer, lookups and messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true;
        internal bool live;
        internal bool ddol;
        internal bool dying;
        internal string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
        }

        internal GameObject(string name, bool live, bool rect)
        {
            m_name = name;
            this.live = live;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.Objects.Add(this);
        }

        public Transform transform => tr;

        public GameObject gameObject => this;

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted here, while Unity throws when the tag is not defined in the
            // project's tag list.
            set { m_tag = value; }
        }

        public int layer { get; set; }

        public bool activeSelf => self;

        public bool activeInHierarchy => self && (tr.par is null || tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            self = value;
            bool now = activeInHierarchy;
            if (live && was != now)
            {
                if (now)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                // Only a whole name matches here, while Unity's GameObject.Find also accepts a
                // hierarchy path with '/' separators.
                if (go.live && !go.destroyed && go.m_name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType == typeof(RectTransform) ? MakeRect() : tr;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var q = r.m_Type0;
                if (q != null && !q.IsAbstract && GetComponent(q) is null)
                {
                    AddComponent(q);
                }
            }
            if (componentType.Namespace == "UnityEngine.UI")
            {
                MakeRect();
            }
            var c = (Component)Activator.CreateInstance(componentType);
            c.go = this;
            comps.Add(c);
            if (live && activeInHierarchy)
            {
                Engine.Wake(c);
            }
            return c;
        }

        RectTransform MakeRect()
        {
            if (tr is RectTransform rt)
            {
                return rt;
            }
            var r = new RectTransform { go = this, lp = tr.lp, lr = tr.lr, ls = tr.ls, par = tr.par };
            if (tr.par is not null)
            {
                tr.par.kids[Engine.Index(tr.par.kids, tr)] = r;
            }
            r.kids.AddRange(tr.kids);
            foreach (var k in r.kids)
            {
                k.par = r;
            }
            comps[0] = r;
            tr.destroyed = true;
            tr = r;
            return r;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(this, list, false, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true, false);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool inactive, bool deep, bool one)
        {
            // The object's own components are collected even when it is inactive and
            // includeInactive is false, while Unity's GetComponentInChildren returns only
            // components found on active GameObjects.
            foreach (var c in go.comps)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (one)
                    {
                        return;
                    }
                }
            }
            if (!deep)
            {
                return;
            }
            foreach (var k in go.tr.kids)
            {
                if (inactive || k.go.self)
                {
                    Collect(k.go, list, inactive, true, one);
                    if (one && list.Count > 0)
                    {
                        return;
                    }
                }
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (live && !activeInHierarchy)
            {
                return;
            }
            // When no component handles the message, this stays silent, while Unity's default
            // SendMessageOptions.RequireReceiver logs an error.
            foreach (var c in comps.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    Engine.Deliver(c, methodName, value);
                }
            }
        }
    }
}
