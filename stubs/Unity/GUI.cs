// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIUtility, GUIStyle, GUISkin, GUIContent, Event): nothing
// is drawn; every control of a frame is recorded with its kind, text and screen rect (the host reads
// GUI.Screen), and the host's click and typed text reach the control under them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter, MiddleRight, LowerRight = 8 }
    public enum ScaleMode { StretchToFill }
    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Used = 12 }

    /// <summary>One control drawn in a frame, in screen coordinates.</summary>
    public sealed class GUIControl
    {
        public string Kind, Text;
        public Rect Rect;
        public bool Enabled;
        public override string ToString() => $"{Kind} \"{Text}\" {Rect}";
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        /// <summary>Every glyph is this many pixels wide for a 12 px font; lines are the font size plus 3.</summary>
        public const float GlyphWidth = 7f;
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap, richText = true;
        public float fixedWidth, fixedHeight;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
            // The copy shares the source's padding object, so changing one style's padding changes
            // the other's too; Unity's copy constructor gives the new style its own values.
            padding = other.padding;
            fontSize = other.fontSize; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
        }
        private static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
        public static implicit operator GUIStyle(string name) => GUI.skin.GetStyle(name);
        public float lineHeight => (fontSize > 0 ? fontSize : 12) + 3;

        private float Glyph => GlyphWidth * (fontSize > 0 ? fontSize : 12) / 12f;
        private static string Plain(string s) => System.Text.RegularExpressions.Regex.Replace(s ?? "", "<[^>]+>", "");
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = Plain(content?.text).Split('\n');
            var w = lines.Max(l => l.Length) * Glyph + padding.horizontal;
            if (content?.image != null) w += content.image.width;
            return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : lines.Length * lineHeight + padding.vertical);
        }
        public float CalcHeight(GUIContent content, float width)
        {
            var perLine = Math.Max(1, (int)((width - padding.horizontal) / Glyph));
            var lines = Plain(content?.text).Split('\n').Sum(l => wordWrap ? Math.Max(1, (int)Math.Ceiling(l.Length / (float)perLine)) : 1);
            return lines * lineHeight + padding.vertical;
        }
        public Vector2 CalcScreenSize(Vector2 contentSize) => new Vector2(contentSize.x + padding.horizontal, contentSize.y + padding.vertical);
    }

    public class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" };
        public GUIStyle toggle = new GUIStyle { name = "toggle" }, window = new GUIStyle { name = "window" }, textField = new GUIStyle { name = "textfield" };
        public GUIStyle textArea = new GUIStyle { name = "textarea" }, horizontalSlider = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle scrollView = new GUIStyle { name = "scrollview" };
        public GUIStyle[] customStyles = new GUIStyle[0];
        private readonly Dictionary<string, GUIStyle> _named = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A style by name; a name the skin lacks gets a plain style of that name, as a blank placeholder skin would.</summary>
        public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? (_named[styleName] = new GUIStyle { name = styleName });
        /// <summary>
        /// The slider and slider-thumb styles are not in this search, so looking them up by name
        /// finds nothing, and GetStyle then makes a separate new style; Unity's FindStyle finds all
        /// the skin's built-in styles by name.
        /// </summary>
        public GUIStyle FindStyle(string styleName)
        {
            foreach (var s in new[] { box, label, button, toggle, window, textField, textArea, scrollView }.Concat(customStyles))
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return _named.TryGetValue(styleName ?? "", out var n) ? n : null;
        }
    }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        public Vector2 delta;
        public int button, clickCount;
        public KeyCode keyCode;
        public static Event current { get; set; } = new Event();
        public void Use() => type = EventType.Used;
    }

    public class TextEditor
    {
        public string text = "";
        private int _from, _to;
        public void SelectAll() { _from = 0; _to = text.Length; }
        public void Copy() => GUIUtility.systemCopyBuffer = text.Substring(_from, _to - _from);
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
        public static Vector2 GUIToScreenPoint(Vector2 p) => GUI.ToScreen(p);
        public static Vector2 ScreenToGUIPoint(Vector2 p) => GUI.FromScreen(p);
        public static Rect ScreenToGUIRect(Rect r) { var p = GUI.FromScreen(r.position); return new Rect(p.x, p.y, r.width, r.height); }
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            var p = GUI.ToScreen(pivot);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            var p = GUI.ToScreen(pivot);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public static class GUI
    {
        private static GUISkin _skin;
        private static GUISkin _default = new GUISkin { name = "DefaultSkin" };
        private static readonly Stack<Rect> _groups = new Stack<Rect>();
        private static readonly Stack<Vector2> _scroll = new Stack<Vector2>();
        private static readonly Stack<Rect> _clips = new Stack<Rect>();
        private static string _focus;
        private static string _nextName;
        private static int _controlId;

        /// <summary>The controls drawn in the last frame, after groups, clips, scroll views and GUI.matrix.</summary>
        public static List<GUIControl> Screen { get; private set; } = new List<GUIControl>();
        private static List<GUIControl> _current = new List<GUIControl>();

        public static GUISkin skin { get => _skin ?? _default; set => _skin = value; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool changed { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void Reset() { Screen = new List<GUIControl>(); _current = new List<GUIControl>(); _focus = null; _skin = null; matrix = Matrix4x4.identity; enabled = true; }
        internal static void BeginFrame()
        {
            _current = new List<GUIControl>();
            _groups.Clear(); _scroll.Clear(); _clips.Clear(); _controlId = 0;
            var click = Input.Click;
            // A click that a control used on MouseDown is that control's: its MouseUp reaches nothing else.
            var downUsed = Event.current.type == EventType.Used;
            Event.current = click is Vector2 c ? new Event { type = EventType.MouseDown, mousePosition = c, button = 0, clickCount = 1 } : new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y) };
            if (Input.FrameKeys.Count > 0 && click == null) Event.current = new Event { type = EventType.KeyDown, keyCode = Input.FrameKeys[0] };
            // The frame after a click the button comes up: a MouseUp where it went down (UI code that acts on release).
            else if (click == null && Input.GetMouseButtonUp(0) && !downUsed) Event.current = new Event { type = EventType.MouseUp, mousePosition = Event.current.mousePosition, button = 0 };
            else if (click == null && Input.Scroll != 0) Event.current = new Event { type = EventType.ScrollWheel, mousePosition = Event.current.mousePosition, delta = new Vector2(0, Input.Scroll) };
        }
        internal static void EndFrame() => Screen = _current;
        /// <summary>Called before each behaviour's OnGUI, as Unity resets the GUI state per script.</summary>
        internal static void BeginScript() { matrix = Matrix4x4.identity; _groups.Clear(); _scroll.Clear(); _clips.Clear(); depth = 0; color = contentColor = backgroundColor = Color.white; enabled = true; }

        internal static Vector2 ToScreen(Vector2 p)
        {
            foreach (var g in _groups) p += g.position;
            foreach (var s in _scroll) p -= s;
            return matrix.MultiplyPoint3x4(p);
        }
        internal static Rect ToScreen(Rect r)
        {
            var a = ToScreen(r.position);
            var b = ToScreen(new Vector2(r.xMax, r.yMax));
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }
        internal static Vector2 FromScreen(Vector2 p)
        {
            p = matrix.inverse.MultiplyPoint3x4(p);
            foreach (var g in _groups) p -= g.position;
            foreach (var s in _scroll) p += s;
            return p;
        }

        internal static GUIControl Record(string kind, string text, Rect local)
        {
            var c = new GUIControl { Kind = kind, Text = text ?? "", Rect = ToScreen(local), Enabled = enabled };
            _current.Add(c);
            return c;
        }

        private static bool Clicked(GUIControl c)
        {
            if (!enabled || Event.current.type != EventType.MouseDown || Input.Click is not Vector2 p || !c.Rect.Contains(p)) return false;
            foreach (var clip in _clips) if (!clip.Contains(p)) return false;
            // The click is used up: no control drawn later takes it.
            Event.current.Use();
            return true;
        }
        private static string TextOf(GUIContent c) => c == null ? "" : !string.IsNullOrEmpty(c.text) ? c.text : c.image != null ? c.image.name : "";

        public static void Label(Rect r, string text) => Record("Label", text, r);
        /// <summary>
        /// The style is ignored and only the text and rect are recorded, whereas Unity lays out and
        /// paints the label with that style.
        /// </summary>
        public static void Label(Rect r, string text, GUIStyle style) => Record("Label", text, r);
        public static void Box(Rect r, string text) => Record("Box", text, r);

        public static bool Button(Rect r, string text) => Button(r, new GUIContent(text), skin.button);
        public static bool Button(Rect r, string text, GUIStyle style) => Button(r, new GUIContent(text), style);
        public static bool Button(Rect r, Texture image) => Button(r, new GUIContent(image), skin.button);
        public static bool Button(Rect r, Texture image, GUIStyle style) => Button(r, new GUIContent(image), style);
        public static bool Button(Rect r, GUIContent content) => Button(r, content, skin.button);
        /// <summary>
        /// Returns true on the MouseDown that lands on the button, and the style goes unused;
        /// Unity's button returns true when the mouse is released over it after being pressed
        /// there, and paints it with the style.
        /// </summary>
        public static bool Button(Rect r, GUIContent content, GUIStyle style) => Clicked(Record("Button", TextOf(content), r));
        /// <summary>
        /// True only in the frame of the click, whereas Unity's RepeatButton returns true in every
        /// frame while the mouse is held down on it.
        /// </summary>
        public static bool RepeatButton(Rect r, Texture image) => Clicked(Record("RepeatButton", image?.name, r));

        public static bool Toggle(Rect r, bool value, string text) => Toggle(r, value, new GUIContent(text), skin.toggle);
        public static bool Toggle(Rect r, bool value, GUIContent content, GUIStyle style)
        {
            var c = Record("Toggle", TextOf(content), r);
            // The value flips on MouseDown here; Unity's toggle flips on release.
            if (!Clicked(c)) return value;
            changed = true;
            return !value;
        }

        public static void SetNextControlName(string name) => _nextName = name;
        public static string GetNameOfFocusedControl() => _focus != null && !_focus.StartsWith("#") ? _focus : "";
        public static void FocusControl(string name) => _focus = name;

        private static string Field(string kind, Rect r, string text, int maxLength, string shown)
        {
            var id = _nextName ?? "#" + (++_controlId);
            _nextName = null;
            var c = Record(kind, shown ?? text, r);
            if (Clicked(c)) _focus = id;
            // Typed characters are only appended at the end, and backspace only removes the last
            // character; Unity edits at the caret and handles a selection.
            if (_focus == id && enabled)
            {
                foreach (var ch in Input.inputString)
                {
                    if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                    else if (ch == '\n' || ch == '\r') { if (kind == "TextArea") text += "\n"; }
                    else text += ch;
                }
                if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
                if (Input.inputString.Length > 0) changed = true;
            }
            return text;
        }
        public static string TextField(Rect r, string text) => Field("TextField", r, text ?? "", -1, null);
        public static string TextField(Rect r, string text, int maxLength) => Field("TextField", r, text ?? "", maxLength, null);
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style) => Field("TextField", r, text ?? "", maxLength, null);
        public static string TextArea(Rect r, string text, int maxLength) => Field("TextArea", r, text ?? "", maxLength, null);
        public static string TextArea(Rect r, string text, GUIStyle style) => Field("TextArea", r, text ?? "", -1, null);
        public static string TextArea(Rect r, string text, int maxLength, GUIStyle style) => Field("TextArea", r, text ?? "", maxLength, null);
        public static string PasswordField(Rect r, string text, char mask, int maxLength, GUIStyle style) => Field("PasswordField", r, text ?? "", maxLength, new string(mask, (text ?? "").Length));

        /// <summary>A click on the slider sets the value at the clicked point.</summary>
        public static float HorizontalSlider(Rect r, float value, float left, float right) => HorizontalSlider(r, value, left, right, skin.horizontalSlider, skin.horizontalSliderThumb);
        public static float HorizontalSlider(Rect r, float value, float left, float right, GUIStyle slider, GUIStyle thumb)
        {
            var c = Record("HorizontalSlider", value.ToString(System.Globalization.CultureInfo.InvariantCulture), r);
            if (Clicked(c) && Input.Click is Vector2 p) { value = left + (right - left) * Mathf.Clamp01((p.x - c.Rect.x) / Math.Max(1, c.Rect.width)); changed = true; }
            return value;
        }

        public static void DrawTexture(Rect r, Texture image) => Record("Texture", image?.name, r);
        /// <summary>An opaque, rounded, tinted fill of a nameless texture (a colour swatch) is recorded under its colour, "#rrggbb".</summary>
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float aspect, Color color, float borderWidth, float borderRadius)
        {
            Color32 c = color;
            Record("Texture", string.IsNullOrEmpty(image?.name) && borderWidth == 0 && borderRadius > 0 && color.a >= 1 ? $"#{c.r:x2}{c.g:x2}{c.b:x2}" : image?.name, r);
        }
        public static void DrawTextureWithTexCoords(Rect r, Texture image, Rect texCoords) => Record("Texture", image?.name, r);

        public static void BeginGroup(Rect r) => BeginClip(r);
        public static void EndGroup() => EndClip();
        public static void BeginClip(Rect r) => BeginClip(r, Vector2.zero, Vector2.zero, false);
        /// <summary>The contents are drawn moved by scrollOffset (as a scroll view's), clipped to r.</summary>
        public static void BeginClip(Rect r, Vector2 scrollOffset, Vector2 renderOffset, bool resetOffset) { _clips.Push(ToScreen(r)); _groups.Push(new Rect(r.position + scrollOffset, r.size)); }
        public static void EndClip() { if (_groups.Count > 0) { _groups.Pop(); _clips.Pop(); } }

        public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view) => BeginScrollView(r, scroll, view, false, false);
        public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view, bool alwaysH, bool alwaysV)
        {
            var c = Record("ScrollView", "", r);
            if (Event.current.type == EventType.ScrollWheel && c.Rect.Contains(Event.current.mousePosition))
                scroll.y = Mathf.Clamp(scroll.y + Event.current.delta.y * 20, 0, Math.Max(0, view.height - r.height));
            BeginClip(r);
            _scroll.Push(scroll - view.position);
            return scroll;
        }
        public static void EndScrollView() => EndScrollView(true);
        /// <summary>
        /// handleScrollWheel is ignored because BeginScrollView has already applied the wheel; in
        /// Unity, passing false leaves wheel events unhandled by the scroll view.
        /// </summary>
        public static void EndScrollView(bool handleScrollWheel) { if (_scroll.Count > 0) _scroll.Pop(); EndClip(); }
    }

    /// <summary>Automatic layout: controls stack down an area, each as wide as the area and a line high.</summary>
    public static class GUILayout
    {
        private static readonly Stack<(Rect area, float y)> _areas = new Stack<(Rect, float)>();
        private static Rect _area = new Rect(0, 0, Screen.width, Screen.height);
        private static float _y;
        // An area is also a group: GUI rects inside it are relative to its corner, as in Unity.
        public static void BeginArea(Rect r) { _areas.Push((_area, _y)); _area = new Rect(0, 0, r.width, r.height); _y = 0; GUI.BeginGroup(r); }
        public static void EndArea() { if (_areas.Count > 0) { (_area, _y) = _areas.Pop(); GUI.EndGroup(); } }
    }
}
