// Stand-in for UnityEngine.SceneManagement: SceneManager (loads at the end of the frame through host-registered builders) and Scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<string> BuildScenes = new List<string>();
        internal static Scene active = new Scene("");
        internal static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Unity logs an error and loads nothing for a scene name it does not know, but here any
        /// name is accepted: at the end of the frame FinishLoad still destroys the root objects and
        /// makes that name the active scene, even when no builder is registered for it.
        /// </summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < BuildScenes.Count)
            {
                pending = BuildScenes[sceneBuildIndex];
            }
            else
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded");
            }
        }

        public static Scene GetActiveScene() => active;

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go is not null && go.tr.par is null)
            {
                go.ddol = false;
            }
        }

        internal static void Clear()
        {
            Builders.Clear();
            BuildScenes.Clear();
            active = new Scene("");
            pending = null;
        }

        internal static void FinishLoad()
        {
            if (pending == null)
            {
                return;
            }
            var name = pending;
            pending = null;
            foreach (var go in Engine.Objects.ToArray())
            {
                if (go.live && !go.destroyed && !go.ddol && go.tr.par is null)
                {
                    Engine.DestroyNow(go);
                }
            }
            active = new Scene(name);
            try
            {
                if (Builders.TryGetValue(name, out var build))
                {
                    build();
                }
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }
}
