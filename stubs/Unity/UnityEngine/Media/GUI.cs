// Stand-in for UnityEngine.GUI, GUIStyle and TextAnchor (Unity engine, immediate-mode GUI): nothing is drawn; GUI
// keeps the texts of the labels drawn in the last frame.

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperRight = 2
    }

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
        /// <summary>The labels drawn in the last frame's OnGUI; the frame loop empties it before OnGUI.</summary>
        public static readonly System.Collections.Generic.List<string> Labels = new System.Collections.Generic.List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Labels.Add(text);
        }
    }
}
