// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, TextAnchor): nothing is drawn; the labels
// that scripts draw in OnGUI are kept for the frame, for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();
        private static int frame = -1;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (frame != Time.frameCount) { labels.Clear(); frame = Time.frameCount; }
            labels.Add(text);
        }
    }

    public static partial class EngineHost
    {
        /// <summary>The labels drawn by OnGUI in the last frame.</summary>
        public static IReadOnlyList<string> GuiLabels => GUI.labels;
    }
}
