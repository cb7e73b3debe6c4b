// Stand-in for DOTween (DG.Tweening): scale tweens run over the engine's frames with the eases the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    /// <summary>
    /// Only these four eases exist here; DOTween's Ease also has others, such as InQuad and
    /// OutBack.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutBack,
        OutElastic
    }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal float duration, elapsed;
        internal bool started;

        internal abstract bool TargetGone { get; }
        internal abstract void Apply(float t, bool end);

        internal static float Evaluate(Ease ease, float p)
        {
            if (p <= 0f || p >= 1f)
            {
                return p <= 0f ? 0f : 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    p *= 2f;
                    if (p < 1f)
                    {
                        return 0.5f * p * p * ((s + 1f) * p - s);
                    }
                    p -= 2f;
                    return 0.5f * (p * p * ((s + 1f) * p + s) + 2f);
                case Ease.OutElastic:
                    const float period = 0.3f;
                    return (float)(Math.Pow(2, -10 * p) * Math.Sin((p - period / 4f) * (2 * Math.PI) / period)) + 1f;
                default:
                    return -p * (p - 2f);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Transform transform;
        internal Vector3 from, to;

        internal override bool TargetGone
        {
            get { return transform == null; }
        }

        internal override void Apply(float t, bool end)
        {
            if (!started)
            {
                started = true;
                from = transform.localScale;
            }
            transform.localScale = end ? to : from + (to - from) * t;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Player.Resetting += () => running.Clear();
            Player.FrameUpdate += Update;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            running.Add(tween);
            return tween;
        }

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (t.TargetGone)
                {
                    running.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                float p = t.duration <= 0f ? 1f : Math.Min(t.elapsed / t.duration, 1f);
                t.Apply(Tween.Evaluate(t.ease, p), p >= 1f);
                if (p >= 1f)
                {
                    running.Remove(t);
                }
            }
        }

        public static int Kill(object target, bool complete = false)
        {
            var killed = running.FindAll(t => ReferenceEquals(t.target, target));
            foreach (var t in killed)
            {
                running.Remove(t);
                if (complete && !t.TargetGone)
                {
                    t.Apply(1f, true);
                }
            }
            return killed.Count;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOScale is the only tween shortcut here, and the returned tween supports only SetEase,
        /// not DOTween's callbacks, loops or delays.
        /// </summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener { target = target, transform = target, to = endValue, duration = duration });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
