// Stand-in for Unity's native player loop: object registry, life cycle messages by name, deferred destroy, coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Engine
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Live = new List<Component>();
        internal static readonly List<Component> StartQueue = new List<Component>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<Coroutine> Cos = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static bool endOfFrame;

        static MethodInfo[] Methods(Type t, string name)
        {
            lock (methods)
            {
                if (!methods.TryGetValue((t, name), out var ms))
                {
                    var list = new List<MethodInfo>();
                    for (var k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                    {
                        foreach (var m in k.GetMethods(Declared))
                        {
                            if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                            {
                                list.Add(m);
                            }
                        }
                    }
                    methods[(t, name)] = ms = list.ToArray();
                }
                return ms;
            }
        }

        static MethodInfo Method(Type t, string name)
        {
            foreach (var m in Methods(t, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Player.Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                // Any message method returning IEnumerator is run as a coroutine here, Awake
                // included, while in Unity only some messages such as Start can be coroutines and
                // Awake cannot.
                if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Send(Object target, string name)
        {
            var m = Method(target.GetType(), name);
            if (m != null)
            {
                Call(target, m, null);
            }
        }

        internal static void Deliver(Component c, string name, object value)
        {
            MethodInfo zero = null, one = null;
            foreach (var m in Methods(c.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    zero ??= m;
                }
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    one = m;
                }
            }
            if (value != null && one != null || zero == null && one != null)
            {
                Call(c, one, new[] { value });
            }
            else if (zero != null)
            {
                Call(c, zero, null);
            }
        }

        internal static IEnumerator Routine(Component c, string name, object value)
        {
            foreach (var m in Methods(c.GetType(), name))
            {
                if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == (value == null ? 0 : 1))
                {
                    return (IEnumerator)m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, value == null ? null : new[] { value }, null);
                }
            }
            Debug.LogError("no coroutine named " + name);
            return null;
        }

        internal static List<T> FindAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Objects.ToArray())
            {
                if (!go.live || go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    list.Add(g);
                }
                foreach (var c in go.comps)
                {
                    if (c is T t && !c.destroyed)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    return;
                }
                Wake(c);
            }
            foreach (var k in go.tr.kids.ToArray())
            {
                if (k.go.self && go.activeInHierarchy)
                {
                    Activate(k.go);
                }
            }
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed || c is Transform)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Live.Add(c);
                Send(c, "Awake");
                if (c.destroyed || !c.go.activeInHierarchy)
                {
                    return;
                }
            }
            if (!c.enabledState && c.IsEnabled)
            {
                c.enabledState = true;
                if (!c.started && !c.startQueued)
                {
                    c.startQueued = true;
                    StartQueue.Add(c);
                }
                Send(c, "OnEnable");
            }
        }

        internal static void Sleep(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                Send(c, "OnDisable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                Sleep(c);
            }
            StopCos(co => ReferenceEquals(co.owner.go, go));
            foreach (var k in go.tr.kids.ToArray())
            {
                if (k.go.self)
                {
                    Deactivate(k.go);
                }
            }
        }

        internal static void SetLive(GameObject go, bool live)
        {
            go.live = live;
            foreach (var k in go.tr.kids)
            {
                SetLive(k.go, live);
            }
        }

        internal static void GoLive(GameObject go)
        {
            SetLive(go, true);
            if (go.activeInHierarchy)
            {
                Activate(go);
            }
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed || o.pendingDestroy)
            {
                return;
            }
            o.pendingDestroy = true;
            DestroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.dying)
                {
                    return;
                }
                Kill(go);
                Cut(go.tr.par?.kids, go.tr);
            }
            else if (o is Component c)
            {
                // A Transform is silently kept here, while Unity refuses to destroy a Transform
                // and logs an error telling you to destroy the GameObject instead.
                if (c is not Transform)
                {
                    Kill(c);
                    Cut(c.go?.comps, c);
                }
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            go.dying = true;
            var cs = go.comps.ToArray();
            foreach (var c in cs)
            {
                Sleep(c);
            }
            StopCos(co => ReferenceEquals(co.owner.go, go));
            foreach (var k in go.tr.kids.ToArray())
            {
                if (!k.go.dying)
                {
                    Kill(k.go);
                }
            }
            foreach (var c in cs)
            {
                Kill(c);
            }
            go.destroyed = true;
            Cut(Objects, go);
        }

        static void Kill(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            Sleep(c);
            StopCos(co => ReferenceEquals(co.owner, c));
            if (c.awoken)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static int Index<T>(List<T> list, T item) where T : class => list.FindIndex(x => ReferenceEquals(x, item));

        internal static void Cut<T>(List<T> list, T item) where T : class
        {
            int i = list == null ? -1 : Index(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        internal static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10 && DestroyQueue.Count > 0; pass++)
            {
                var q = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in q)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100 && StartQueue.Count > 0; pass++)
            {
                var q = StartQueue.ToArray();
                StartQueue.Clear();
                foreach (var c in q)
                {
                    c.startQueued = false;
                    if (!c.destroyed && !c.started && c.enabledState)
                    {
                        c.started = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (var c in Live.ToArray())
            {
                if (c.started && c.enabledState && !c.destroyed)
                {
                    var m = Method(c.GetType(), message);
                    if (m != null)
                    {
                        Call(c, m, null);
                    }
                }
            }
        }

        internal static void Prune()
        {
            Live.RemoveAll(c => c.destroyed);
            Cos.RemoveAll(c => c.done);
        }

        internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            var go = mb.go;
            if (mb.destroyed || go is null || !go.live || go.dying || !go.activeInHierarchy)
            {
                Debug.LogError("coroutine not started: " + mb.name + " is inactive");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done)
            {
                Cos.Add(co);
            }
            return co;
        }

        internal static void StopCos(Predicate<Coroutine> which)
        {
            foreach (var co in Cos)
            {
                if (which(co))
                {
                    co.done = true;
                }
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && y is not CustomYieldInstruction)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.frame = Time.frameCount;
                co.atEnd = endOfFrame;
                if (y is WaitForSeconds w)
                {
                    co.until = Time.timeAsDouble + w.seconds - 1e-5;
                }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= Time.frameCount)
            {
                return false;
            }
            switch (co.wait)
            {
                case WaitForEndOfFrame:
                    return false;
                case WaitForSeconds:
                    return Time.timeAsDouble >= co.until;
                case CustomYieldInstruction c:
                    return !c.keepWaiting;
                case AsyncOperation a:
                    return a.isDone;
                case Coroutine c:
                    return c.done;
                default:
                    return true;
            }
        }

        internal static void RunCoroutines()
        {
            foreach (var co in Cos.ToArray())
            {
                if (co.done || co.owner.destroyed)
                {
                    co.done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    Report(e);
                    ready = true;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        internal static void RunEndOfFrame()
        {
            endOfFrame = true;
            foreach (var co in Cos.ToArray())
            {
                if (!co.done && co.wait is WaitForEndOfFrame && !(co.atEnd && co.frame == Time.frameCount) && !co.owner.destroyed)
                {
                    Advance(co);
                }
            }
            endOfFrame = false;
        }
    }
}
