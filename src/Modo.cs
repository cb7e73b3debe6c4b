/*
 * Steps through numbered test variants, one per scene load. The static count survives reloading
 * the Western scene, and Start applies the matching UnityEvent and, for certain counts, hides
 * objects or changes the camera's rendering path. Update gives each new ramp the material for that
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
public class Modo : MonoBehaviour
{
    /// <summary>
    /// Survives scene reloads and indexes both unityEvents and mati.
    /// </summary>
    static int count;
    Text text;

    bool cbool = true;

    public UnityEvent[] unityEvents;

    public Mesh[] ReplaceMeshes;
    public Material[] mati;
    public GameObject[] Hider; 

    List<Transform> marvolt = new List<Transform>();

    float timer = 3;

    public GameObject Canvas;

    // Start is called before the first frame update
    void Start()
    {
        Debug.LogError("dsdsd"+Camera.main.renderingPath);
        text = GetComponentInChildren<Text>();
        text.text = "Modo: " + count;
        unityEvents[count].Invoke();
        if (count==9)
        {
            foreach (GameObject g in Hider)
            {
                if (g)
                {
                    g.SetActive(false);
                }
            }
        }
        if (count==13)
        {
            Camera.main.renderingPath = RenderingPath.DeferredShading;
        }
        if (count==14)
        {

            Camera.main.renderingPath = RenderingPath.DeferredLighting;
        }
        if (count == 15)
        {
            Camera.main.renderingPath = RenderingPath.VertexLit;
        }
    }

    /// <summary>
    /// Advances to the next variant and reloads the scene; past the last event, the text shows the
    /// end and the scene stays.
    /// </summary>
    public void PressModo()
    {
        count++;
        if (count>=unityEvents.Length)
        {
            text.text = "Modo: Fin";
        }
        else
        {
            SceneManager.LoadScene("Western");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (count != 0)
        {
            // Searches the whole scene every frame; marvolt records ramps already changed so each
            // gets its material once.
            var bs = FindObjectsOfType<BuildObjScript>();
            foreach (BuildObjScript bo in bs)
            {
                Transform t = bo.transform;
                if (t.name == "Ramp(Clone)" && !marvolt.Contains(t))
                {
                    t.GetChild(1).GetComponent<Renderer>().sharedMaterial = mati[count];
                    marvolt.Add(t);
                }
            }
        }
    }

}
