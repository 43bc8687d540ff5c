// The host's part of the Unity stand-in for the world: the player's keyboard and mouse (legacy
// Input), the window's size and the project's layer names. Tests, the start example and checks call
// it; the game's code never does.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Down in the next frame, released after it.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key, true);
        /// <summary>Down in the next frame, held until ReleaseKey.</summary>
        public static void HoldKey(KeyCode key) => Input.Press(key, false);
        /// <summary>Up from the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        /// <summary>Holds an axis at the value (a stick or the project's own axis) until set again.</summary>
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        /// <summary>The "Mouse X" and "Mouse Y" axes for the next frame.</summary>
        public static void MoveMouse(float dx, float dy) => Input.Move(dx, dy);
        /// <summary>Pixels from the bottom left of the screen.</summary>
        public static void SetMousePosition(Vector3 position) => Input.position = position;
        /// <summary>The "Mouse ScrollWheel" axis for the next frame.</summary>
        public static void Scroll(float delta) => Input.Scroll(delta);
        /// <summary>The window's size, at once.</summary>
        public static void SetScreenSize(int width, int height) => Screen.Resize(width, height);
        /// <summary>Names one of the project's layers (8..31), as its tag manager would.</summary>
        public static void SetLayerName(int layer, string name) => LayerMask.SetName(layer, name);
    }
}
