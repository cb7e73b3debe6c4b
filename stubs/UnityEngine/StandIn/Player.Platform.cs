// Host-facing part of the stand-in player for the UI, audio, animation and platform stand-ins (src never calls it).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public record AndroidCall(string Class, string Method, object[] Args);

    public static partial class Player
    {
        public static readonly List<AndroidCall> AndroidCalls = new List<AndroidCall>();

        public static AudioClip Clip(string name, float seconds)
        {
            return new AudioClip { name = name, m_Length = seconds };
        }

        public static AnimationClip AnimClip(string name, float seconds)
        {
            return new AnimationClip { name = name, m_Length = seconds };
        }

        public static RuntimeAnimatorController Controller(string name, params AnimationClip[] clips)
        {
            return new RuntimeAnimatorController { name = name, clips = clips };
        }

        public static void Particles(ParticleSystem system, float duration, bool loop = false)
        {
            system.duration = duration;
            system.loop = loop;
        }

        public static bool Press(Button button)
        {
            if (!button || !button.interactable || !button.enabled || !button.gameObject.activeInHierarchy)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        public static int SystemMemorySize
        {
            get { return SystemInfo.systemMemorySize; }
            set { SystemInfo.memory = value; }
        }

        public static string DeviceUniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
            set { SystemInfo.deviceId = value; }
        }
    }
}
