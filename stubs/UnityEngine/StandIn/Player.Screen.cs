// Host-facing part of the engine stand-in for the screen: its size and the pixels the last Camera.Render left.
namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        public static void SetScreenSize(int width, int height) => Screen.SetSize(width, height);

        public static Color[] ScreenPixels => Screen.Pixels;
    }
}
