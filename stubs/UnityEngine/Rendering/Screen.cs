// Stand-in for UnityEngine's Screen and Resolution: a settable 1280x720 screen whose pixel buffer Camera.Render clears and Texture2D.ReadPixels reads.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static int w = 1280, h = 720;
        static Color[] pixels;

        static Screen()
        {
            StandIn.Player.Resetting += () =>
            {
                SetSize(1280, 720);
                fullScreen = true;
                sleepTimeout = -2;
            };
        }

        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;
        /// <summary>
        /// The settable size with a fixed 60 Hz, unlike Unity, which reports the display's current
        /// mode (in a window, the desktop's).
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetSize(width, height);
            fullScreen = fullscreen;
        }

        internal static void SetSize(int width, int height)
        {
            w = Math.Max(1, width);
            h = Math.Max(1, height);
            pixels = null;
        }

        internal static Color[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != w * h)
                {
                    pixels = new Color[w * h];
                }
                return pixels;
            }
        }
    }
}
