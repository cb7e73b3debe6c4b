// Stand-in for UnityEngine's ParticleSystem: plays from each activation, for duration seconds unless looping; nothing is drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        internal float duration = 5f;
        internal bool loop = true;
        bool playing;
        float startedAt;

        public bool IsAlive()
        {
            return playing && (loop || Time.time - startedAt < duration);
        }

        void OnEnable()
        {
            playing = true;
            startedAt = Time.time;
        }

        void OnDisable()
        {
            playing = false;
        }
    }
}
