/*
 * Waits two seconds after starting, then loads the scene named by loadname.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public string loadname;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(wait());
    }

    IEnumerator wait()
    {
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene(loadname);
    }
}
