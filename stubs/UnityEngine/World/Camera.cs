// Stand-in for Unity's cameras and display (Camera's view math, Screen, Resolution, FullScreenMode,
// Cursor, CursorLockMode): a perspective camera maps screen pixels (origin bottom left) to rays and
// points from its vertical field of view and the screen's size. Nothing is drawn.
using System;

namespace UnityEngine
{
    public partial class Camera
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.Find(typeof(Camera), false))
                    if (o is Camera c && c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The camera-space direction through a screen point, at depth 1.</summary>
        private Vector3 View(Vector3 screen)
        {
            float w = Screen.width, h = Screen.height, t = MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector3((2 * screen.x / w - 1) * t * w / h, (2 * screen.y / h - 1) * t, 1);
        }

        /// <summary>From the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 dir = transform.rotation * View(pos);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        /// <summary>The point at pos.z world units in front of the camera under the screen point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 pos) => transform.position + transform.rotation * (View(pos) * pos.z);

        /// <summary>Pixels from the bottom left, and z the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = Screen.width, h = Screen.height, t = MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector3((local.x / (local.z * t * w / h) + 1) * 0.5f * w, (local.y / (local.z * t) + 1) * 0.5f * h, local.z);
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        private static (int width, int height, FullScreenMode mode)? pending;

        static Screen()
        {
            Engine.FrameEnded += Apply;
            Engine.Resetting += () => { pending = null; Resize(1920, 1080); fullScreenMode = FullScreenMode.FullScreenWindow; };
        }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        /// <summary>Takes effect when the current frame ends, as in Unity.</summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) => pending = (width, height, fullscreenMode);

        internal static void Resize(int w, int h) { width = w; height = h; }

        private static void Apply()
        {
            if (pending is not { } p) return;
            pending = null;
            Resize(p.width, p.height);
            fullScreenMode = p.mode;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        static Cursor()
        {
            Engine.Resetting += () => { lockState = CursorLockMode.None; visible = true; };
        }

        /// <summary>Locked holds the cursor at the centre of the screen (see Input.mousePosition).</summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
