// Stand-in for UnityEngine.PlayerPrefs: values kept for the process, written by Save() and at process exit to a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static PlayerPrefs()
        {
            // The engine writes the values when the application quits; here, when the process ends.
            System.AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                if (data != null && data.Count > 0)
                {
                    Save();
                }
            };
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                {
                    data = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                        foreach (var p in stored)
                        {
                            var v = p.Value[1];
                            data[p.Key] = p.Value[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p.Value[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                        }
                    }
                }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Data[key] = value;

        public static void SetFloat(string key, float value) => Data[key] = value;

        public static void SetString(string key, string value) => Data[key] = value ?? "";

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteAll()
        {
            Data.Clear();
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        public static void Save()
        {
            var stored = new Dictionary<string, string[]>();
            foreach (var p in Data)
            {
                var kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                stored[p.Key] = new[] { kind, kind == "f" ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture) };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
        }
    }
}
