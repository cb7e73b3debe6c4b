/*
 * Plays a click sound from a static instance set in Awake, which buttons call.
 */
using UnityEngine;

public class ClickHelper : MonoBehaviour
{
    private AudioSource audioSource;
    public static ClickHelper instance;
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        instance = this;

    }
    public void Click()
    {

        audioSource.Play();
    }
}
