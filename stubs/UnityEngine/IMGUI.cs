/*
 * Stands in for Unity's immediate-mode GUI: GUI, GUILayout, GUIStyle, GUISkin and Event. Nothing is
 * drawn; each window and control is recorded as a line for the host to print. GUILayout.Window
 * calls its window function at once, a button answers true in the frame in which the host clicked
 * a button with its text, and the first text field drawn in a frame takes the text the host typed.
 */
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public sealed class Event
    {
        /// <summary>Set by GameLoop for the one OnGUI pass of each frame: MouseUp for a click, else Repaint.</summary>
        public static Event current { get; internal set; }

        public EventType type { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            alignment = other.alignment;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUISkin
    {
        public GUIStyle window { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static readonly GUISkin defaultSkin = new GUISkin();

        public static GUISkin skin
        {
            get { return defaultSkin; }
        }

        /// <summary>Reset to white before each behaviour's OnGUI.</summary>
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        public static void DragWindow()
        {
        }

        public static void Label(Rect position, string text)
        {
            GameLoop.Record("label \"" + text + "\" at " + position.x + "," + position.y);
        }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text,
            params GUILayoutOption[] options)
        {
            return Window(id, screenRect, func, text, GUI.skin.window, options);
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style,
            params GUILayoutOption[] options)
        {
            GameLoop.Record("window " + id + " \"" + text + "\"");
            GameLoop.depth++;
            try
            {
                func(id);
            }
            finally
            {
                GameLoop.depth--;
            }
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GameLoop.Record("label \"" + text.TrimEnd('\n') + "\"" + ColorNote());
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(text, options);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = GameLoop.TakeClick(text);
            GameLoop.Record("button \"" + text + "\"" + ColorNote() + (clicked ? " <clicked>" : ""));
            return clicked;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            text = GameLoop.TakeTyped(text);
            GameLoop.Record("text field \"" + text + "\"");
            return text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            GameLoop.Record("text area \"" + text.TrimEnd('\n') + "\"");
            return text;
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        private static string ColorNote()
        {
            return GUI.color == Color.white ? "" : " (" + GUI.color + ")";
        }
    }
}
