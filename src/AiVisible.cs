/*
 * Tracks whether the renderer is currently seen by any camera, using Unity's visibility callbacks.
 */
using UnityEngine;

public class AiVisible : MonoBehaviour
{
    private bool _isVisible;

    // Use this for initialization
    void Start()
    {

    }

    private void OnBecameVisible()
    {
        _isVisible = true;
    }

    private void OnBecameInvisible()
    {
        _isVisible = false;
    }
}
