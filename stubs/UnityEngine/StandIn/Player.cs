// Host side of the engine stand-in (src never calls it): frames, prefabs, resources, scenes, input and messages for tests and the example.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        public static event Action Resetting;

        public static event Action FrameUpdate;

        public static readonly List<string> OpenedUrls = new List<string>();

        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                if (go.tr.par is null)
                {
                    Engine.DestroyNow(go);
                }
            }
            foreach (var go in Engine.Objects)
            {
                go.destroyed = true;
                go.comps.ForEach(c => c.destroyed = true);
            }
            Engine.Objects.Clear();
            Engine.Live.Clear();
            Engine.StartQueue.Clear();
            Engine.DestroyQueue.Clear();
            Engine.Cos.Clear();
            Resources.Table.Clear();
            SceneManager.Clear();
            Time.Clear();
            Input.Clear();
            OpenedUrls.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Resetting?.Invoke();
        }

        public static void Step(float seconds = 1f / 60)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.now += seconds;
            Time.delta = seconds;
            Engine.RunStarts();
            Time.inFixed = true;
            // Runs every fixed step that is due, with no cap, unlike Unity, which limits a frame's
            // catch-up through Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0f && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Engine.Broadcast("FixedUpdate");
                Engine.RunStarts();
            }
            Time.inFixed = false;
            Engine.RunStarts();
            Engine.Broadcast("Update");
            Engine.RunCoroutines();
            foreach (Action handler in FrameUpdate?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            Engine.Broadcast("LateUpdate");
            Engine.ProcessDestroys();
            Engine.RunEndOfFrame();
            Engine.ProcessDestroys();
            SceneManager.FinishLoad();
            Engine.Prune();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds * 60f - 1e-3f); n > 0; n--)
            {
                Step();
            }
        }

        public static GameObject Prefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, false, false);
            if (parent is not null)
            {
                go.tr.par = parent;
                parent.kids.Add(go.tr);
            }
            return go;
        }

        public static void AddResource(string path, Object asset)
        {
            if (asset is null)
            {
                Resources.Table.Remove(path);
            }
            else
            {
                Resources.Table[path] = asset;
            }
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Builders[name] = build;

        public static void SetBuildScenes(params string[] names)
        {
            SceneManager.BuildScenes.Clear();
            SceneManager.BuildScenes.AddRange(names);
        }

        public static void SendToAll(string method, object value = null)
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                if (go.live && !go.destroyed && go.activeInHierarchy)
                {
                    go.SendMessage(method, value);
                }
            }
        }

        public static void PressKey(KeyCode key)
        {
            if (Input.Held.Add(key))
            {
                Input.NextDown.Add(key);
            }
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (Input.Held.Remove(key))
            {
                Input.NextUp.Add(key);
            }
        }
    }
}
