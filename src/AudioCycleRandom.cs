/*
 * Sets the audio playback position to a random point within the first 70 percent of the clip.
 */
using UnityEngine;

public class AudioCycleRandom : MonoBehaviour
{
    void Awake()
    {
        AudioSource audioC = GetComponent<AudioSource>();
        audioC.time = Random.Range(0f, audioC.clip.length * 0.7f);
    }
}
