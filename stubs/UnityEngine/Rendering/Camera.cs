// Stand-in for UnityEngine's Camera: Camera.main, a real perspective WorldToScreenPoint over the Screen, and Render clearing the screen buffer.
using System;

namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        /// <summary>
        /// Always the full screen here, unlike Unity, where a camera's viewport rect or target
        /// texture sets its pixel size.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(
                (l.x / (l.z * t * aspect) + 1f) * 0.5f * pixelWidth,
                (l.y / (l.z * t) + 1f) * 0.5f * pixelHeight,
                l.z);
        }

        internal bool Sees(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return s.z >= nearClipPlane && s.z <= farClipPlane && s.x >= 0f && s.x <= pixelWidth && s.y >= 0f && s.y <= pixelHeight;
        }

        public void Render()
        {
            // Only a solid-colour clear happens; a skybox camera leaves the buffer unchanged and
            // nothing is drawn, unlike Unity.
            if (clearFlags == CameraClearFlags.SolidColor)
            {
                Array.Fill(Screen.Pixels, backgroundColor);
            }
        }
    }
}
