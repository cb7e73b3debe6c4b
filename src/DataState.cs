/*
 * Serializable container that holds save entries in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DataState
{
    public List<SaveData> items = new List<SaveData>();

    public void AddItem(SaveData item)
    {
        items.Add(item);
    }
}
