// Stand-in for ControlFreak2's touch input: named buttons the host presses and releases, cursor settings, sprite animators.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace ControlFreak2
{
    public static class CF2Input
    {
        class State
        {
            public bool held;
            public int downFrame = -1;
        }

        static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();

        static CF2Input()
        {
            Player.Resetting += () => buttons.Clear();
        }

        static State Get(string name)
        {
            State s;
            if (!buttons.TryGetValue(name, out s))
            {
                buttons[name] = s = new State();
            }
            return s;
        }

        // Host: GetButtonDown is true during the next frame only; GetButton while held.
        public static void Press(string name)
        {
            var s = Get(name);
            if (!s.held)
            {
                s.held = true;
                s.downFrame = Time.frameCount + 1;
            }
        }

        public static void Release(string name)
        {
            Get(name).held = false;
        }

        public static bool GetButton(string name)
        {
            State s;
            return buttons.TryGetValue(name, out s) && s.held;
        }

        public static bool GetButtonDown(string name)
        {
            State s;
            return buttons.TryGetValue(name, out s) && s.downFrame == Time.frameCount;
        }
    }

    public static class CFCursor
    {
        static CFCursor()
        {
            Player.Resetting += () =>
            {
                lockState = CursorLockMode.None;
                visible = true;
            };
        }

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public class TouchButtonSpriteAnimator : MonoBehaviour
    {
        public void SetSprite(Sprite sprite)
        {
        }
    }

    public class TouchJoystickSpriteAnimator : MonoBehaviour
    {
        public void SetSprite(Sprite sprite)
        {
        }
    }
}
