/*
 * Puts input into static fields. fire follows the Control Freak fire button every frame and is
 * cleared on disable so it does not stay on. onAim comes from the saved "aim" setting, which is on
 * by default.
 */
using ControlFreak2;
using UnityEngine;

namespace CoverShooter
{
    public class ThirdPersonInput : MonoBehaviour
    {
        public static bool onAim;
        public static bool fire;

        [Tooltip("Control Freak button that fires.")]
        public string FireButton = "Fire1";

        void Start()
        {
            onAim = SaveSystem.GetInt("aim", 1) == 1;
        }

        void Update()
        {
            fire = CF2Input.GetButton(FireButton);
        }

        void OnDisable()
        {
            fire = false;
        }
    }
}
