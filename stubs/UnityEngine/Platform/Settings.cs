// Stand-in for UnityEngine's QualitySettings, SystemInfo, CursorLockMode, SleepTimeout and RenderSettings: settable values with Unity's defaults.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class QualitySettings
    {
        const int DefaultLevel = 2;
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = DefaultLevel;

        static QualitySettings()
        {
            Player.Resetting += () =>
            {
                level = DefaultLevel;
                lodBias = 1f;
            };
        }

        public static float lodBias { get; set; } = 1f;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // Only the index changes here; lodBias and the other per-level settings stay as they
            // were. Unity applies the chosen level's values when the level changes.
            level = Math.Clamp(index, 0, levels.Length - 1);
        }
    }

    public static class SystemInfo
    {
        internal static int memory;
        internal static string deviceId, os, model;

        static SystemInfo()
        {
            Defaults();
            Player.Resetting += Defaults;
        }

        static void Defaults()
        {
            // A fixed 4096 MB here, unlike Unity, which reports the device's actual memory.
            memory = 4096;
            deviceId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
            os = RuntimeInformation.OSDescription;
            model = "PC";
        }

        public static int systemMemorySize
        {
            get { return memory; }
        }

        public static string deviceUniqueIdentifier
        {
            get { return deviceId; }
        }

        public static string operatingSystem
        {
            get { return os; }
        }

        public static string deviceModel
        {
            get { return model; }
        }
    }

    public enum CursorLockMode
    {
        None
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            Defaults();
            Player.Resetting += Defaults;
        }

        static void Defaults()
        {
            fogColor = Color.gray;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }

        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }
}
