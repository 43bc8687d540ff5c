// Stand-in for Unity's legacy input (UnityEngine.Input, KeyCode): what the host presses, holds,
// moves or scrolls takes effect at the start of the next frame. A pressed key is down in that frame
// and held until released; mouse movement and scrolling last one frame. Mouse buttons are the keys
// Mouse0..Mouse6. The left button going down sends OnMouseDown to the collider under the mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> toPress = new HashSet<KeyCode>(), toRelease = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> taps = new HashSet<KeyCode>(), releaseAfterFrame = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Vector2 mouseDelta, pendingMouse;
        private static float scroll, pendingScroll;
        internal static Vector3 position;

        static Input()
        {
            Engine.FrameStarting += Step;
            Engine.FrameEnded += () => { toRelease.UnionWith(releaseAfterFrame); releaseAfterFrame.Clear(); };
            Engine.Resetting += Clear;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        /// <summary>Where the host put the mouse; the centre of the screen while the cursor is locked.</summary>
        public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2, Screen.height / 2) : position;

        /// <summary>The host's value for the axis, plus this frame's mouse movement or scrolling for the
        /// mouse axes, plus the keys (A/D, W/S and the arrows) for Horizontal and Vertical.</summary>
        public static float GetAxis(string axisName)
        {
            axes.TryGetValue(axisName, out float value);
            switch (axisName)
            {
                case "Mouse X": return value + mouseDelta.x;
                case "Mouse Y": return value + mouseDelta.y;
                case "Mouse ScrollWheel": return value + scroll;
                case "Horizontal": return Mathf.Clamp(value + Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow), -1, 1);
                case "Vertical": return Mathf.Clamp(value + Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow), -1, 1);
            }
            if (axes.ContainsKey(axisName)) return value;
            throw new ArgumentException($"Input Axis {axisName} is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        private static float Keys(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

        // ---- the host's side ----

        internal static void Press(KeyCode key, bool tap)
        {
            toPress.Add(key);
            if (tap) taps.Add(key); else taps.Remove(key);
        }

        internal static void Release(KeyCode key)
        {
            toRelease.Add(key);
            toPress.Remove(key);
        }

        internal static void Move(float dx, float dy) => pendingMouse += new Vector2(dx, dy);
        internal static void Scroll(float delta) => pendingScroll += delta;

        private static void Step()
        {
            down.Clear();
            held.ExceptWith(toRelease);
            toRelease.Clear();
            foreach (KeyCode key in toPress)
            {
                if (held.Add(key)) down.Add(key);
                if (taps.Contains(key)) releaseAfterFrame.Add(key);
            }
            toPress.Clear();
            taps.Clear();
            mouseDelta = pendingMouse;
            scroll = pendingScroll;
            pendingMouse = Vector2.zero;
            pendingScroll = 0;
            if (down.Contains(KeyCode.Mouse0)) Physics.MouseDown();
        }

        private static void Clear()
        {
            foreach (var set in new[] { held, down, toPress, toRelease, taps, releaseAfterFrame }) set.Clear();
            axes.Clear();
            mouseDelta = pendingMouse = Vector2.zero;
            scroll = pendingScroll = 0;
            position = Vector3.zero;
        }
    }

    /// <summary>Unity's key codes and their values.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
