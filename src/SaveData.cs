/*
 * Serializable pair of key and value strings stored in DataState's item list.
 */
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public string Key { get; set; }
    public string Value { get; set; }

    public SaveData() // Пустой конструктор для сериализации!!
    {
    }

    public SaveData(string key, string value)
    {
        Key = key;
        Value = value;
    }
}
