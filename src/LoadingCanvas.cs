/*
 * Keeps the last awakened instance statically, so any code can call Show to turn on its first
 * child.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingCanvas : MonoBehaviour
{

    static LoadingCanvas instance;
    void Awake()
    {
        instance = this;
    }
    public static void Show()
    {
        if (instance && instance.transform.GetChild(0))
        {
            instance.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

}
