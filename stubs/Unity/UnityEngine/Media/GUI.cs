// Stand-in for UnityEngine.GUI, GUIStyle and TextAnchor (Unity engine, immediate-mode GUI): nothing is drawn; GUI
// keeps the text of the last label drawn.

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
        public static string LastLabel;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            LastLabel = text;
        }
    }
}
