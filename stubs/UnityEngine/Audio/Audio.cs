// Stand-in for UnityEngine's AudioClip and AudioSource: playback state follows the stand-in clock; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_Length;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        float pausedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public float time
        {
            get
            {
                if (!playing)
                {
                    return pausedTime;
                }
                // Elapsed time comes from Time.time, so playback here slows and halts with
                // Time.timeScale, while Unity's audio keeps playing at timeScale 0.
                float t = Time.time - startedAt;
                float len = clip ? clip.length : 0f;
                return len <= 0f ? t : loop ? t % len : Mathf.Min(t, len);
            }
            set
            {
                pausedTime = value;
                startedAt = Time.time - value;
            }
        }

        public bool isPlaying
        {
            get { return playing && (loop || !clip || Time.time - startedAt < clip.length); }
        }

        public void Play()
        {
            startedAt = Time.time - pausedTime;
            pausedTime = 0f;
            playing = true;
        }

        public void Pause()
        {
            pausedTime = time;
            playing = false;
        }

        public void Stop()
        {
            pausedTime = 0f;
            playing = false;
        }

        void OnEnable()
        {
            if (playOnAwake && clip)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
