/*
 * Loads the save file on first access and keeps the DataState in memory; a missing or unreadable
 * file gives an empty state. Lookups search the item list by key. Every setter updates or appends
 * an entry, then rewrites the whole file. Integers are stored as their string form.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Key/value progress store kept as SaveData entries of one DataState in a file under
/// Application.persistentDataPath. Every Set writes the file.
/// </summary>
public static class SaveSystem
{
    private static DataState state;

    private static string DataPath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.dat"); }
    }

    private static DataState State
    {
        get
        {
            // Loaded once per run. A failed load logs the error and keeps the fresh empty state,
            // which the next Set then writes to the file.
            if (state == null)
            {
                state = new DataState();
                if (File.Exists(DataPath))
                {
                    try
                    {
                        state = SerializatorBinary.LoadBinary(DataPath);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Save file not loaded: " + e.Message);
                    }
                }
            }
            return state;
        }
    }

    private static SaveData Find(string key)
    {
        // Linear search that returns the first entry with this key, or null.
        return State.items.Find(item => item.Key == key);
    }

    public static bool HasKey(string key)
    {
        return Find(key) != null;
    }

    public static int GetInt(string key, int def = 0)
    {
        SaveData item = Find(key);
        int value;
        // A stored value that does not parse as an int, such as text written by SetString, returns
        // def.
        if (item != null && int.TryParse(item.Value, out value))
        {
            return value;
        }
        return def;
    }

    public static string GetString(string key, string def = "")
    {
        SaveData item = Find(key);
        return item != null ? item.Value : def;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public static void SetString(string key, string value)
    {
        SaveData item = Find(key);
        if (item != null)
        {
            item.Value = value;
        }
        else
        {
            State.AddItem(new SaveData(key, value));
        }
        SaveToDisk();
    }

    public static void SaveToDisk()
    {
        // Creates the folder first; the call does nothing when the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        SerializatorBinary.SaveBinary(State, DataPath);
    }
}
