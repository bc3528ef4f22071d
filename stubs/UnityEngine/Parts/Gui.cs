// Stand-in of the Unity engine (4.6): immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUIContent, ScaleMode) and GL.
// Nothing is drawn: each OnGUI call is recorded as a line (UnityRuntime.GuiRecord -> GuiLines) and
// Button/Toggle/TextField/SelectionGrid answer from what the host queued with UnityRuntime.ClickGui / TypeGui.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2,
    }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
    }

    public enum FontStyle
    {
        Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3,
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }

        internal GUIStyleState Clone()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    [Serializable]
    public class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
            hover = new GUIStyleState();
            active = new GUIStyleState();
            focused = new GUIStyleState();
            onNormal = new GUIStyleState();
            onHover = new GUIStyleState();
            onActive = new GUIStyleState();
            onFocused = new GUIStyleState();
            name = string.Empty;
        }

        public GUIStyle(GUIStyle other)
        {
            normal = other.normal.Clone();
            hover = other.hover.Clone();
            active = other.active.Clone();
            focused = other.focused.Clone();
            onNormal = other.onNormal.Clone();
            onHover = other.onHover.Clone();
            onActive = other.onActive.Clone();
            onFocused = other.onFocused.Clone();
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
        }

        public string name { get; set; }
        public GUIStyleState normal { get; set; }
        public GUIStyleState hover { get; set; }
        public GUIStyleState active { get; set; }
        public GUIStyleState focused { get; set; }
        public GUIStyleState onNormal { get; set; }
        public GUIStyleState onHover { get; set; }
        public GUIStyleState onActive { get; set; }
        public GUIStyleState onFocused { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }

        public static GUIStyle none { get { return new GUIStyle(); } }

        /// <summary>Estimated size: characters × font size (13 when unset) wide, one line high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            // Unity measures the text with the style's font, but this only estimates it. For
            // example, "Play" with fontSize 0 gives 4 × 13 × 0.6 = 31.2 wide and 13 × 1.2 = 15.6
            // high.
            int size = fontSize > 0 ? fontSize : 13;
            string text = content != null ? content.text ?? string.Empty : string.Empty;
            return new Vector2(text.Length * size * 0.6f, size * 1.2f);
        }
    }

    public class GUIContent
    {
        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; tooltip = string.Empty; }
        public GUIContent(string text, Texture image) : this(text) { this.image = image; }
        public GUIContent(Texture image) : this(string.Empty) { this.image = image; }
        public GUIContent(GUIContent src) : this(src.text) { image = src.image; tooltip = src.tooltip; }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        /// <summary>
        /// Each read makes a new instance here, whereas Unity's GUIContent.none is one shared
        /// static object.
        /// </summary>
        public static GUIContent none { get { return new GUIContent(string.Empty); } }
    }

    public static class GUI
    {
        private static bool s_Enabled = true;
        private static Color s_Color = Color.white;

        public static bool enabled { get { return s_Enabled; } set { s_Enabled = value; } }
        public static Color color { get { return s_Color; } set { s_Color = value; } }
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool changed { get; set; }

        private static void Record(string line)
        {
            UnityRuntime.GuiRecord(line);
        }

        private static string Disabled()
        {
            return s_Enabled ? string.Empty : " (disabled)";
        }

        // A disabled control doesn't take the host's click (it stays queued).
        private static bool TakeClick(string label)
        {
            return s_Enabled && UnityRuntime.GuiConsumeClick(label ?? string.Empty);
        }

        private static string Text(GUIContent content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            // When content has both text and an image, only the text is recorded and matched
            // against clicks, whereas Unity draws both.
            if (!string.IsNullOrEmpty(content.text))
            {
                return content.text;
            }
            return content.image != null ? "[" + content.image.name + "]" : string.Empty;
        }

        // ---- Label / Box ----

        public static void Label(Rect position, string text) { Record("Label: " + text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label: " + text); }
        public static void Label(Rect position, GUIContent content) { Record("Label: " + Text(content)); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label: " + Text(content)); }
        public static void Label(Rect position, Texture image) { Record("Label: [" + (image != null ? image.name : "null") + "]"); }

        public static void Box(Rect position, string text) { Record("Box: " + text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box: " + text); }
        public static void Box(Rect position, GUIContent content) { Record("Box: " + Text(content)); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box: " + Text(content)); }

        // ---- Button ----

        public static bool Button(Rect position, string text) { return DoButton(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(text); }
        public static bool Button(Rect position, GUIContent content) { return DoButton(Text(content)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(Text(content)); }
        public static bool Button(Rect position, Texture image) { return DoButton("[" + (image != null ? image.name : "null") + "]"); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton("[" + (image != null ? image.name : "null") + "]"); }

        private static bool DoButton(string text)
        {
            Record("Button" + Disabled() + ": " + text);
            bool clicked = TakeClick(text);
            if (clicked)
            {
                changed = true;
            }
            return clicked;
        }

        // ---- Toggle ----

        public static bool Toggle(Rect position, bool value, string text) { return DoToggle(value, text); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return DoToggle(value, text); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return DoToggle(value, Text(content)); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return DoToggle(value, Text(content)); }

        private static bool DoToggle(bool value, string text)
        {
            if (TakeClick(text))
            {
                value = !value;
                changed = true;
            }
            Record("Toggle" + Disabled() + ": " + text + " = " + (value ? "on" : "off"));
            return value;
        }

        // ---- TextField ----

        public static string TextField(Rect position, string text) { return DoTextField(text, -1); }
        public static string TextField(Rect position, string text, int maxLength) { return DoTextField(text, maxLength); }
        public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField(text, -1); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoTextField(text, maxLength); }

        private static string DoTextField(string text, int maxLength)
        {
            int index;
            string current = text ?? string.Empty;
            string result = UnityRuntime.GuiTextField(current, out index) ?? string.Empty;
            if (!s_Enabled)
            {
                result = current; // a disabled field can't be typed into
            }
            if (result != current)
            {
                changed = true;
            }
            // Truncation comes after the change check. So text typed only past maxLength (e.g.
            // "abc" becoming "abcd" with maxLength 3) sets changed even though "abc" is returned
            // unchanged, which Unity would not do.
            if (maxLength >= 0 && result.Length > maxLength)
            {
                result = result.Substring(0, maxLength);
            }
            Record("TextField[" + index + "]" + Disabled() + ": " + result);
            return result;
        }

        // ---- SelectionGrid ----

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return DoSelectionGrid(selected, texts); }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return DoSelectionGrid(selected, texts); }

        private static int DoSelectionGrid(int selected, string[] texts)
        {
            texts = texts ?? new string[0];
            // Clicks are matched by label here, not by position as in Unity. With duplicate labels
            // the lowest index wins, and xCount plays no part.
            for (int i = 0; i < texts.Length; i++)
            {
                if (TakeClick(texts[i]))
                {
                    selected = i;
                    changed = true;
                    break;
                }
            }
            Record("SelectionGrid" + Disabled() + ": " + string.Join(" | ", texts) + " = " + selected);
            return selected;
        }

        // ---- DrawTexture ----

        public static void DrawTexture(Rect position, Texture image) { DoDrawTexture(image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DoDrawTexture(image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DoDrawTexture(image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DoDrawTexture(image); }

        private static void DoDrawTexture(Texture image)
        {
            Record("Texture: " + (image != null ? image.name : "null"));
        }
    }

    /// <summary>Low-level drawing: calls are accepted and nothing is drawn.</summary>
    public static class GL
    {
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
    }
}
