// Stand-in for PlayerPrefsElite: keeps a one-way hash (SHA-256 of key, value and a salt) in PlayerPrefs and checks it; no decoding.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsElite
{
    const string Salt = "PlayerPrefsElite.StandIn", HashSuffix = "_PPEhash";

    static string Hash(string key, string value)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key + "\n" + value + "\n" + Salt)));
    }

    static string Text(float value)
    {
        return value.ToString("R", CultureInfo.InvariantCulture);
    }

    public static void Encrypt(string key, string value)
    {
        PlayerPrefs.SetString(key, Hash(key, value));
    }

    public static bool CompareEncrypt(string key, string value)
    {
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key) == Hash(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.SetString(key + HashSuffix, Hash(key, Text(value)));
    }

    public static bool VerifyFloat(string key)
    {
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key + HashSuffix) == Hash(key, Text(PlayerPrefs.GetFloat(key)));
    }
}
