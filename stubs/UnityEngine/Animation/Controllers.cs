// Stand-in for UnityEngine's AnimationClip, RuntimeAnimatorController and AnimatorOverrideController: clips with a length, and overrides that swap them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal float m_Length;

        public float length
        {
            // This stub gives m_Length, which stays 0 unless set internally, while Unity reports
            // the clip's recorded duration.
            get { return m_Length; }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips
        {
            get { return (AnimationClip[])clips.Clone(); }
        }

        internal virtual AnimationClip Resolve(AnimationClip clip)
        {
            return clip;
        }

        internal float StateLength(string state)
        {
            foreach (var clip in animationClips)
            {
                if (clip is not null && clip.name == state)
                {
                    var played = Resolve(clip);
                    return played is null ? 0f : played.length;
                }
            }
            return 0f;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        RuntimeAnimatorController controller;
        Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            this.controller = controller;
        }

        public override AnimationClip[] animationClips
        {
            get { return controller == null ? new AnimationClip[0] : controller.animationClips; }
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides)
            {
                this.overrides[pair.Key] = pair.Value;
            }
        }

        internal override AnimationClip Resolve(AnimationClip clip)
        {
            return overrides.TryGetValue(clip, out var played) && played is not null ? played : controller == null ? clip : controller.Resolve(clip);
        }
    }
}
