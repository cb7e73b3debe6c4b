// Stand-in for Unity Ads (UnityEngine.Advertisements): never ready; a test may make it ready and report how a shown ad ended.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Host: IsReady answers this (false unless a test sets it).
        public static bool StandInReady;
        static ShowOptions pending;
        static bool showing;

        static Advertisement()
        {
            Player.Resetting += () =>
            {
                StandInReady = showing = false;
                pending = null;
            };
        }

        public static bool IsReady(string placementId)
        {
            return StandInReady;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            pending = options;
            showing = true;
        }

        // Host: ends the pending Show with this result; false when no Show is pending.
        public static bool StandInFinish(ShowResult result)
        {
            if (!showing)
            {
                return false;
            }
            var callback = pending?.resultCallback;
            showing = false;
            pending = null;
            callback?.Invoke(result);
            return true;
        }
    }
}
