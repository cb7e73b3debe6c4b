/*
 * Lists saved maps and starts a new one. Start clones the hidden first child of Content once per
 * consecutive "MapName" key from 0 up, stopping at the first missing number, so num ends as the
 * next free slot. PressStart stores the typed name and current time in that slot, makes it the
 * current map and loads the Loading scene offline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadMap : MonoBehaviour
{
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private InputField Mapname;

    private int num;

    // Start is called before the first frame update
    void Start()
    {
        GameObject Just1 = Content.GetChild(0).gameObject;
        num = 0;
        while (PlayerPrefs.HasKey("MapName" + num))
        {
            var t = Instantiate(Just1, Content).transform;
            t.gameObject.SetActive(true);
            t.GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetString("MapName" + num);
            t.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetString("MapDate" + num);
            t.GetComponent<MapButton>().id = num;
            num++;
        }
        Just1.SetActive(false);
    }

    public void PressStart()
    {
        PlayerPrefs.SetString("MapName" + (num), Mapname.text);
        PlayerPrefs.SetString("MapDate" + (num), DateTime.Now.ToString());
        PlayerPrefs.SetInt("CurrentMap", num);
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.LoadLevel("Loading");
    }
    public void PressBack()
    {
        Destroy(gameObject);
    }
}
