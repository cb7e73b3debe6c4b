/*
 * Saves transparent PNG screenshots of this object's children one at a time, and in skin mode
 * repeats the pass for each skin index. capture hides all children, shows child n and saves the
 * frame, then starts a new coroutine for the next child. n is shared by all such chains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 

public class TransparencyCaptureToFile : MonoBehaviour {
    
    public bool capturem = true;
    
    public Image image;
    public bool isSkinCapture;
    public int skinID;
    public int skinIDLenght = 20;

    [SerializeField] ClothItems clothItems;

    int n = 0;
    
    public IEnumerator capture ()
    {
        yield return new WaitForEndOfFrame();
        foreach(Transform livery in transform) {
            livery.gameObject.SetActive(false);
        }
        
        // A chain started after a finished pass, or alongside a running one, begins again at the
        // first child. That child must exist, which is why a capture only starts when there are
        // children.
        if (n >= transform.childCount)
            n = 0;
        transform.GetChild(n).gameObject.SetActive(true);
        if (capturem)
        {
            // Example: child "Hero" with skinID 3 is saved as "Hero (3).png".
            zzTransparencyCapture.captureScreenshot(transform.GetChild(n).name + " (" + skinID + ").png");
            
            n++;
            if (n < transform.childCount)
                StartCoroutine(capture());
            else if (isSkinCapture)
            {
                    // Once the last child is saved, skin mode moves to the next skin and restarts
                    // at child 0: 3 children with skinID 0 and skinIDLenght 20 make 60 files.
                    skinID++;
                if (skinID < skinIDLenght)
                {
                    foreach (Transform livery in transform)
                    {
                        var skins = clothItems.CharacterSkins[livery.GetComponent<SkinManager>().characterID].skinDats;

                        livery.name = livery.name;
                        livery.GetComponent<SkinManager>().ShowSkin(skinID);
                    }
                    n = 0;
                    StartCoroutine(capture());
                }


            }
        }
        else if(image)
        {
            zzTransparencyCapture.captureScreenshot(image.sprite.name + ".png");
        }
        else
        {
            // The int Random.Range leaves out its upper bound, so names run from 1 to 998.
            zzTransparencyCapture.captureScreenshot((Random.Range(1, 999)).ToString() + ".png");

        }
    }

    void Start ()
    {
        if (isSkinCapture)
        {
            // Applies the starting skinID to every child before the first capture.
            foreach(Transform livery in transform)
            {
                var skins = clothItems.CharacterSkins[livery.GetComponent<SkinManager>().characterID].skinDats;
                livery.GetComponent<SkinManager>().ShowSkin(skinID);
            }
        }
        
        
        if (transform.childCount > 0)
            StartCoroutine(capture());
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.C) && transform.childCount > 0)
        {
            StartCoroutine(capture());
        }
    }
}
