// Stand-in of the Unity engine (4.6): uGUI (UnityEngine.UI): Graphic, Text, Image, RawImage, Selectable,
// Button, Toggle, ToggleGroup, InputField, Slider, LayoutUtility, TextGenerator, BaseVertexEffect.
// Nothing is drawn: the controls hold their state and call their listeners as uGUI does.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public interface IVertexModifier
    {
        void ModifyVertices(List<UIVertex> verts);
    }

    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
    }

    /// <summary>Base of the visible UI elements: a colour, a material and the element's RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material { get; set; }

        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        /// <summary>The nearest Canvas in the parents (or on the element).</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Fixed at -1 in this stub, whereas uGUI reports the CanvasRenderer's absolute depth.
        /// </summary>
        public int depth { get { return -1; } }

        /// <summary>
        /// These rebuild requests do nothing in this stub, whereas uGUI registers the graphic with
        /// the CanvasUpdateRegistry for a layout, vertex or material rebuild.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        /// <summary>Takes the target colour at once (no tween over time).</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // In this stub the graphic's own color field is written. uGUI instead tweens the
            // CanvasRenderer's colour and leaves the color property unchanged.
            Color c = targetColor;
            if (!useAlpha)
            {
                c.a = m_Color.a;
            }
            m_Color = c;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Changes the alpha of color itself in this stub. uGUI fades the CanvasRenderer's
            // alpha and leaves color unchanged.
            Color c = m_Color;
            c.a = alpha;
            m_Color = c;
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // Only IsActive is checked in this stub. uGUI also asks the ICanvasRaycastFilter
            // components up the hierarchy, such as a Mask or CanvasGroup.
            return IsActive();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }

        public int fontSize { get; set; }

        /// <summary>
        /// Always true in this stub, whereas in Unity only dynamic fonts report true.
        /// </summary>
        public bool dynamic { get { return true; } }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    /// <summary>
    /// Text measurement by estimate: a CJK or full-width character is one font size wide, any other
    /// character half of it; a line is 1.15 font sizes × line spacing high; rich-text tags take no room.
    /// </summary>
    public class TextGenerator
    {
        public const float LineHeightFactor = 1.15f;

        public TextGenerator() { }

        public TextGenerator(int initialCapacity) { }

        public int lineCount { get; private set; }

        private static int SizeOf(TextGenerationSettings s)
        {
            return s.fontSize > 0 ? s.fontSize : 14;
        }

        internal static float CharWidth(char c, int fontSize)
        {
            if (c >= 0x2E80 && c <= 0x9FFF || c >= 0xAC00 && c <= 0xD7AF || c >= 0xF900 && c <= 0xFAFF || c >= 0xFF00 && c <= 0xFF60 || c >= 0x3000 && c <= 0x303F)
            {
                return fontSize;
            }
            return fontSize * 0.5f;
        }

        internal static string StripTags(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('<') < 0)
            {
                return text ?? string.Empty;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == '<')
                {
                    int end = text.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        string tag = text.Substring(i + 1, end - i - 1).TrimStart('/');
                        if (tag.StartsWith("b") || tag.StartsWith("i") || tag.StartsWith("color") || tag.StartsWith("size") || tag.StartsWith("material") || tag.StartsWith("quad"))
                        {
                            i = end + 1;
                            continue;
                        }
                    }
                }
                sb.Append(text[i]);
                i++;
            }
            return sb.ToString();
        }

        // Line widths after wrapping at maxWidth (no wrapping when maxWidth <= 0).
        private static List<float> Lines(string text, int fontSize, float maxWidth)
        {
            List<float> lines = new List<float>();
            foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                float width = 0f;
                foreach (char c in raw)
                {
                    float w = CharWidth(c, fontSize);
                    if (maxWidth > 0f && width + w > maxWidth && width > 0f)
                    {
                        lines.Add(width);
                        width = 0f;
                    }
                    width += w;
                }
                lines.Add(width);
            }
            return lines;
        }

        private List<float> Measure(string str, TextGenerationSettings settings)
        {
            string text = settings.richText ? StripTags(str) : (str ?? string.Empty);
            float maxWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0f;
            List<float> lines = Lines(text, SizeOf(settings), maxWidth);
            lineCount = lines.Count;
            return lines;
        }

        /// <summary>Width of the longest line without wrapping (uGUI measures preferred width unwrapped).</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            float max = 0f;
            foreach (float w in Measure(str, settings))
            {
                max = Math.Max(max, w);
            }
            return max;
        }

        /// <summary>Height of the lines, wrapped at the extents' width when horizontal wrapping is on.</summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int lines = string.IsNullOrEmpty(str) ? 0 : Measure(str, settings).Count;
            float spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
            return lines * SizeOf(settings) * LineHeightFactor * spacing;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            Measure(str, settings);
            // Always returns true and builds no vertices, lines or characters in this stub.
            // Unity's Populate fills those lists and reports whether generation succeeded.
            return true;
        }

        public void Invalidate() { }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        private string m_Text = string.Empty;
        [NonSerialized] private TextGenerator m_TextCache;
        [NonSerialized] private TextGenerator m_TextCacheForLayout;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1f;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;
        /// <summary>
        /// Fixed at 1 in this stub. uGUI derives it from the canvas scale factor, and from the font
        /// size for non-dynamic fonts.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        public TextGenerator cachedTextGenerator
        {
            get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
        }

        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            RectTransform rt = rectTransform;
            return new TextGenerationSettings
            {
                generationExtents = extents,
                font = font,
                fontSize = fontSize,
                fontStyle = fontStyle,
                color = color,
                lineSpacing = lineSpacing,
                richText = supportRichText,
                scaleFactor = 1f,
                textAnchor = alignment,
                resizeTextForBestFit = resizeTextForBestFit,
                resizeTextMinSize = resizeTextMinSize,
                resizeTextMaxSize = resizeTextMaxSize,
                updateBounds = false,
                horizontalOverflow = horizontalOverflow,
                verticalOverflow = verticalOverflow,
                pivot = rt != null ? rt.pivot : new Vector2(0.5f, 0.5f),
            };
        }

        public virtual float minWidth { get { return 0f; } }

        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public virtual float flexibleWidth { get { return -1f; } }

        public virtual float minHeight { get { return 0f; } }

        /// <summary>Height of the text wrapped to the element's width.</summary>
        public virtual float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(width, 0f))) / pixelsPerUnit;
            }
        }

        public virtual float flexibleHeight { get { return -1f; } }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public bool fillCenter { get; set; } = true;
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }

        /// <summary>0..1 (clamped, as uGUI).</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
        }

        public override Texture mainTexture
        {
            get
            {
                Sprite s = overrideSprite ?? sprite;
                return s != null ? s.texture : null;
            }
        }

        public float minWidth { get { return 0f; } }
        /// <summary>
        /// Uses the sprite's pixel rect for every image type in this stub. uGUI divides by the
        /// sprite's pixels per unit, and for sliced and tiled images it counts only the sprite
        /// borders.
        /// </summary>
        public float preferredWidth { get { Sprite s = overrideSprite ?? sprite; return s != null ? s.rect.width : 0f; } }
        public float flexibleWidth { get { return -1f; } }
        public float minHeight { get { return 0f; } }
        public float preferredHeight { get { Sprite s = overrideSprite ?? sprite; return s != null ? s.rect.height : 0f; } }
        public float flexibleHeight { get { return -1f; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture { get { return texture; } }
    }

    /// <summary>Base of the controls: interactable (also switched off by a parent CanvasGroup), target graphic, selection.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        public Transition transition { get; set; } = Transition.ColorTint;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>
        /// The target graphic as an Image; when none was set, the control's own Image (added if the
        /// object has none, as every standard uGUI control carries one).
        /// </summary>
        public Image image
        {
            get
            {
                Image img = m_TargetGraphic as Image;
                if (img == null && gameObject != null)
                {
                    // uGUI's image getter only casts targetGraphic and gives null when that is not
                    // an Image. This stub instead adds an Image component and may adopt it as the
                    // target graphic.
                    img = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                    if (m_TargetGraphic == null)
                    {
                        m_TargetGraphic = img;
                    }
                }
                return img;
            }
            set { m_TargetGraphic = value; }
        }

        /// <summary>interactable, and no CanvasGroup up the hierarchy switches interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null)
                {
                    if (!g.interactable)
                    {
                        return false;
                    }
                    if (g.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && !es.alreadySelecting)
            {
                es.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable())
            {
                Select();
            }
        }

        /// <summary>
        /// These handlers are empty here, and transition is never applied. uGUI updates the
        /// selection state and tints, swaps or animates the target graphic.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();   // members register when enabled (not copied by Instantiate)

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>Turns the other toggles of the group off (each fires its onValueChanged).</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // uGUI throws an ArgumentException when the toggle is not registered in the group, but
            // this stub has no such check.
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return m_Toggles.FindAll(t => t.isOn);
        }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray())
            {
                t.isOn = false;
            }
            allowSwitchOff = old;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        private ToggleGroup m_Group;
        private bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        // As uGUI: a toggle is a member of its group while it is active and enabled; joining a group
        // while on turns the group's other toggles off.
        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup oldGroup = m_Group;
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (m_Group != null && IsActive())
            {
                m_Group.RegisterToggle(this);
            }
            if (newGroup != null && newGroup != oldGroup && m_IsOn && IsActive())
            {
                m_Group.NotifyToggleOn(this);
            }
        }

        private void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        private void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        /// <summary>Setting a new value fires onValueChanged; in a group, turning on turns the others off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        private void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            // The graphic's alpha is not faded here. uGUI shows or hides graphic according to
            // isOn.
            if (onValueChanged != null)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }

        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        private SubmitEvent m_EndEdit = new SubmitEvent();
        private OnChangeEvent m_OnValueChange = new OnChangeEvent();
        [NonSerialized] private bool m_Focused;

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public char asteriskChar { get; set; } = '*';
        public int caretPosition { get; set; }

        public bool isFocused { get { return m_Focused; } }

        public bool multiLine { get { return lineType != LineType.SingleLine; } }

        /// <summary>Setting the text (cut to characterLimit) fires onValueChange when it changes, as uGUI 4.6.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == m_Text)
                {
                    return;
                }
                m_Text = v;
                if (textComponent != null)
                {
                    textComponent.text = contentType == ContentType.Password || inputType == InputType.Password ? new string(asteriskChar, v.Length) : v;
                }
                caretPosition = v.Length;
                if (m_OnValueChange != null)
                {
                    m_OnValueChange.Invoke(m_Text);
                }
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_EndEdit; }
            set { m_EndEdit = value; }
        }

        public OnChangeEvent onValueChange
        {
            get { return m_OnValueChange; }
            set { m_OnValueChange = value; }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                m_Focused = true;
            }
        }

        /// <summary>Leaves editing: fires onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            if (m_EndEdit != null)
            {
                m_EndEdit.Invoke(m_Text);
            }
        }

        public void MoveTextEnd(bool shift)
        {
            caretPosition = m_Text.Length;
        }

        public void MoveTextStart(bool shift)
        {
            caretPosition = 0;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                ActivateInputField();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !isFocused)
            {
                m_Focused = true;
            }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float m_Value;
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;

        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

        /// <summary>Clamped to min..max (rounded when wholeNumbers); a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0f : (value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        private void Set(float input)
        {
            float lo = Math.Min(m_MinValue, m_MaxValue), hi = Math.Max(m_MinValue, m_MaxValue);
            float v = Math.Clamp(input, lo, hi);
            if (m_WholeNumbers)
            {
                v = (float)Math.Round(v);
            }
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            if (onValueChanged != null)
            {
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Preferred sizes from the layout elements (Text, Image) on the object: the largest one.</summary>
    public static class LayoutUtility
    {
        private static float Get(RectTransform rect, Func<ILayoutElement, float> property)
        {
            if (rect == null)
            {
                return 0f;
            }
            float result = 0f;
            // All enabled layout elements count equally here. uGUI considers only the elements
            // with the highest layoutPriority.
            foreach (Component c in rect.gameObject.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                Behaviour b = c as Behaviour;
                if (e == null || (b != null && !b.enabled))
                {
                    continue;
                }
                result = Math.Max(result, property(e));
            }
            return result;
        }

        public static float GetMinWidth(RectTransform rect) { return Get(rect, e => e.minWidth); }
        public static float GetPreferredWidth(RectTransform rect) { return Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth)); }
        public static float GetFlexibleWidth(RectTransform rect) { return Get(rect, e => e.flexibleWidth); }
        public static float GetMinHeight(RectTransform rect) { return Get(rect, e => e.minHeight); }
        public static float GetPreferredHeight(RectTransform rect) { return Math.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight)); }
        public static float GetFlexibleHeight(RectTransform rect) { return Get(rect, e => e.flexibleHeight); }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }
    }

    /// <summary>Base of the vertex effects (Unity 4.6): ModifyVertices gets the graphic's quads.</summary>
    public abstract class BaseVertexEffect : UIBehaviour, IVertexModifier
    {
        protected BaseVertexEffect() { }

        public Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public abstract void ModifyVertices(List<UIVertex> verts);
    }
}
