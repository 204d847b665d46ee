// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIUtility, GUIStyle) and
// GUIText. Nothing is drawn and no one clicks: buttons return false, a window's contents are laid out (its function
// is called), and the colour, matrix and styles keep what they are given.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        private static readonly GUIStyle s_None = new GUIStyle();

        public GUIStyle()
        {
            normal = new GUIStyleState { textColor = Color.black };
        }

        /// <summary>A copy of another style.</summary>
        public GUIStyle(GUIStyle other) : this()
        {
            if (other == null) return;
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }

        /// <summary>The skin's style of that name ("button"...): a plain style here, as there is no skin.</summary>
        public GUIStyle(string styleName) : this() { }

        public static GUIStyle none { get { return s_None; } }

        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly float m_Value;

        internal GUILayoutOption(string kind, float value) { m_Kind = kind; m_Value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static Color s_Color = Color.white;
        private static Matrix4x4 s_Matrix = Matrix4x4.identity;

        public static Color color { get { return s_Color; } set { s_Color = value; } }
        public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }
        /// <summary>Whether a control's value changed this pass: no one changes them.</summary>
        public static bool changed { get; set; }

        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        /// <summary>Lays out the window's contents (calls its function) and returns where it is.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            if (func != null) func(id);
            return screenRect;
        }
    }

    public static class GUIUtility
    {
        /// <summary>Turns GUI.matrix by angle degrees about a point.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one)
                * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }

        /// <summary>Scales GUI.matrix about a point.</summary>
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public class GUIText : Behaviour
    {
        internal GUIText() { }
    }
}
