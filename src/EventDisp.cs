using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Kill feed: each event is a copy of the template row, newest first, and only the newest
/// MaxRows are kept.
/// </summary>
public class EventDisp : MonoBehaviour
{
    public static EventDisp instance;

    [SerializeField]
    GameObject EventText;
    [SerializeField]
    int MaxRows = 5;

    List<GameObject> rows = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void ShowEvent(string text)
    {
        GameObject row = Instantiate(EventText, EventText.transform.parent);
        row.SetActive(true);
        row.GetComponent<Text>().text = text;
        row.transform.SetAsFirstSibling();
        rows.Add(row);
        if (rows.Count > MaxRows)
        {
            Destroy(rows[0]);
            rows.RemoveAt(0);
        }
    }
}
