// Stand-in for UnityEngine's AndroidJavaClass (the Android ad bridge): static calls are recorded in Player.AndroidCalls and do nothing.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string className;

        static AndroidJavaClass()
        {
            Player.Resetting += Player.AndroidCalls.Clear;
        }

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Player.AndroidCalls.Add(new AndroidCall(className, methodName, args));
        }
    }
}
