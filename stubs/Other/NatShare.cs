// Stand-in for NatShare (NatShareU): records each share in a host-visible list and reports it done.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace NatShareU
{
    public static class NatShare
    {
        // Host: every share, in order.
        public static readonly List<(Texture2D Image, string Message)> Shared = new List<(Texture2D Image, string Message)>();

        static NatShare()
        {
            Player.Resetting += () => Shared.Clear();
        }

        public static bool Share(Texture2D image, string message = "")
        {
            Shared.Add((image, message));
            return true;
        }
    }
}
