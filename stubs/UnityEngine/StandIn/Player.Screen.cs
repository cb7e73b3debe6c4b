// Host-facing part of the engine stand-in for the screen: its size.
namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        public static void SetScreenSize(int width, int height) => Screen.SetSize(width, height);
    }
}
