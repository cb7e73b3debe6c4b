// Stand-in for UnityEngine's Time, Resources, Debug, Application, Input and KeyCode, driven by the stand-in player.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static double fixedNow;
        internal static float delta;
        internal static bool inFixed;

        public static float time => (float)timeAsDouble;

        public static double timeAsDouble => inFixed ? fixedNow : now;

        public static float deltaTime => inFixed ? fixedDeltaTime : delta;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; internal set; }

        internal static void Clear()
        {
            now = fixedNow = 0;
            delta = 0f;
            inFixed = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Table = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Table.TryGetValue(path, out var a) || a.destroyed)
            {
                return null;
            }
            if (systemTypeInstance.IsInstanceOfType(a))
            {
                return a;
            }
            return a is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// The asset is loaded at once inside this call, unlike Unity, where the request finishes
        /// over later frames; UnloadUnusedAssets below frees nothing.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Debug
    {
        /// <summary>
        /// Messages reach the console only when the UNITY_STANDIN_LOG environment variable is set,
        /// unlike Unity, which always logs; the context argument of LogError is ignored.
        /// </summary>
        static bool On => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_STANDIN_LOG"));

        static void Write(string kind, object message)
        {
            if (On)
            {
                Console.WriteLine(kind + (message ?? "Null"));
            }
        }

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var e = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                return string.IsNullOrEmpty(e) ? Path.Combine(Path.GetTempPath(), "UnityStandIn") : e;
            }
        }

        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Fixed at true, while in Unity this is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void Quit() => Player.QuitRequested = true;

        public static void OpenURL(string url) => Player.OpenedUrls.Add(url);
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> NextDown = new HashSet<KeyCode>(), NextUp = new HashSet<KeyCode>();

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        internal static void BeginFrame()
        {
            Down.Clear();
            Up.Clear();
            Down.UnionWith(NextDown);
            Up.UnionWith(NextUp);
            NextDown.Clear();
            NextUp.Clear();
        }

        internal static void Clear()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            NextDown.Clear();
            NextUp.Clear();
            simulateMouseWithTouches = true;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        C = 99
    }
}
