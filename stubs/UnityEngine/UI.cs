// Part of the engine stand-in for Unity (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI,
// and the UI parts of UnityEngine: Canvas, CanvasGroup, RectTransformUtility). Nothing is drawn; the
// components keep their state, raise their events and are driven by the host's commands.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener wired in a layout: a method on a target object; arg (if set) is passed as a fixed argument,
    // otherwise the event's value is passed when the method takes one argument.
    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_calls = new List<Delegate>();

        public void RemoveAllListeners() { m_calls.Clear(); }
        internal void AddPersistent(PersistentCall c) { m_PersistentCalls.Add(c); }

        protected void InvokeAll(object[] values)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) InvokePersistent(p, values);
            foreach (Delegate d in m_calls.ToArray())
            {
                try { d.DynamicInvoke(values); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static void InvokePersistent(PersistentCall p, object[] values)
        {
            if (p.target == null || string.IsNullOrEmpty(p.methodName)) return;
            MethodInfo best = null;
            foreach (MethodInfo m in p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != p.methodName) continue;
                int n = m.GetParameters().Length;
                if (p.hasArgument ? n == 1 : (n == 0 || (n == 1 && values.Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(values[0]))))
                    if (best == null || n > best.GetParameters().Length) best = m;
            }
            if (best == null) { Debug.LogError("Listener method " + p.methodName + " not found on " + p.target); return; }
            object[] args = null;
            if (best.GetParameters().Length == 1)
                args = new object[] { p.hasArgument ? Layout.ConvertSimple(p.argument, best.GetParameters()[0].ParameterType) : values[0] };
            try
            {
                object r = best.Invoke(p.target, args);
                if (r is System.Collections.IEnumerator e && p.target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}

namespace UnityEngine.EventSystems
{
    // Unity's event system; here the host's commands deliver the pointer events.
    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Looked up with FindObjectOfType on every read, while Unity returns the EventSystem that
        /// was most recently enabled.
        /// </summary>
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }

    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The eventSystem argument is ignored in this stub, while Unity keeps it on the event
        /// data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    // A root overlay canvas covers the screen: placed at the screen centre with the screen's size, so that
    // UI positions below it are screen pixels.
    public sealed class Canvas : Behaviour
    {
        internal RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        internal Camera m_Camera;
        internal bool m_OverrideSorting;
        internal int m_SortingOrder;
        internal string m_SortingLayerName = "Default";
        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public Canvas rootCanvas
        {
            get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; }
        }
        internal override void EngineAwake()
        {
            // Applied only once, at awake, so a later change of screen size leaves the canvas as
            // it was; Unity keeps a root overlay canvas matched to the screen.
            if (m_RenderMode == RenderMode.ScreenSpaceOverlay && transform.parent == null && transform is RectTransform rt)
            {
                rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Always returns true and only copies the rect's z onto the point, ignoring the rect's
        /// rotation; Unity intersects the pointer ray with the rect's plane and returns false when
        /// the ray misses it.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null) worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            else { worldPoint = cam.ScreenToWorldPoint(screenPoint); worldPoint.z = rect.position.z; }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour, ITicking
    {
        internal Color m_Color = Color.white;
        internal bool m_RaycastTarget = true;
        [NonSerialized] float m_fadeFrom, m_fadeTo, m_fadeTime, m_fadeLen;
        [NonSerialized] bool m_fadeUnscaled, m_fading;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // The alpha that CrossFadeAlpha fades (Unity keeps it on the CanvasRenderer, apart from color).
        internal float Alpha { get { return m_alpha; } }
        [NonSerialized] float m_alpha = 1;
        public virtual void SetNativeSize() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (duration <= 0) { m_alpha = alpha; m_fading = false; return; }
            m_fadeFrom = m_alpha; m_fadeTo = alpha; m_fadeTime = 0; m_fadeLen = duration;
            m_fadeUnscaled = ignoreTimeScale; m_fading = true;
            EngineRuntime.s_ticking.Add(this);
        }
        void ITicking.Tick(float dt, float udt)
        {
            if (!m_fading) { EngineRuntime.s_ticking.Remove(this); return; }
            m_fadeTime += m_fadeUnscaled ? udt : dt;
            float k = Mathf.Clamp01(m_fadeTime / m_fadeLen);
            m_alpha = m_fadeFrom + (m_fadeTo - m_fadeFrom) * k;
            if (k >= 1) { m_fading = false; EngineRuntime.s_ticking.Remove(this); }
        }
        internal override void EngineDestroy() { EngineRuntime.s_ticking.Remove(this); }
    }



    public abstract class MaskableGraphic : Graphic { }

    // Text keeps its string; preferred sizes are estimated (CJK characters one font size wide, others 0.55).
    public class Text : MaskableGraphic
    {
        internal string m_Text = "";
        internal Font m_Font;
        internal int m_FontSize = 14;
        internal FontStyle m_FontStyle;
        internal TextAnchor m_Alignment;
        internal float m_LineSpacing = 1;
        internal bool m_RichText = true;
        internal HorizontalWrapMode m_HorizontalOverflow;
        internal VerticalWrapMode m_VerticalOverflow;
        internal bool m_BestFit;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }

        string Plain
        {
            get { return m_RichText ? System.Text.RegularExpressions.Regex.Replace(m_Text, "</?(b|i|size|color)(=[^>]*)?>", "") : m_Text; }
        }
        float LineWidth(string line)
        {
            float w = 0;
            foreach (char ch in line) w += ch >= 0x2E80 ? m_FontSize : m_FontSize * 0.55f;
            return w;
        }
        public virtual float preferredWidth
        {
            get { float w = 0; foreach (string l in Plain.Split('\n')) w = Math.Max(w, LineWidth(l)); return (float)Math.Ceiling(w); }
        }
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.sizeDelta.x : 0;
                int lines = 0;
                foreach (string l in Plain.Split('\n'))
                {
                    float w = LineWidth(l);
                    // Wrapping is estimated per line as ceil(line width / rect width) rows, not at
                    // word breaks with font metrics as in Unity; e.g. 20 Latin characters at size
                    // 14 are 154 wide, so in a 100-wide rect they count 2 rows and the height is
                    // ceil(2 * 14 * 1.15 * 1) = 33.
                    lines += m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0 ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return (float)Math.Ceiling(lines * m_FontSize * 1.15f * m_LineSpacing);
            }
        }
        public override string ToString() { return m_Text; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        internal Sprite m_Sprite;
        [NonSerialized] internal Sprite m_OverrideSprite;
        internal Type m_Type;
        internal FillMethod m_FillMethod = FillMethod.Radial360;
        internal float m_FillAmount = 1;
        internal bool m_PreserveAspect, m_FillClockwise = true;
        internal int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    // Takes the pointer's press itself (as in the engine), so a click on a button or toggle inside an object
    // with its own pointer handlers (a list row) reaches the button or toggle.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        internal bool m_Interactable = true;
        internal Graphic m_TargetGraphic;
        internal Transition m_Transition = Transition.ColorTint;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        /// <summary>
        /// Only the interactable flag counts here; Unity also treats a Selectable as not
        /// interactable when a parent CanvasGroup is not interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }
        /// <summary>
        /// Empty bodies in this stub; Unity's Selectable selects the object on press and updates
        /// its pressed state for the transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        internal bool m_IsOn;
        internal ToggleGroup m_Group;
        internal Graphic m_Graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; } }
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (value != null && IsActive()) value.RegisterToggle(this);
                if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            // The graphic is always shown or hidden at once here; Unity fades it over a short time
            // unless the toggle's transition is None.
            if (m_Graphic != null) m_Graphic.CrossFadeAlpha(m_IsOn ? 1 : 0, 0, true);
            // When a group forces this toggle back on after a switch-off, no callback is sent
            // here, while Unity still raises onValueChanged with true.
            if (value == m_IsOn && sendCallback) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }
        internal override void EngineEnable() { if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
        internal override void EngineDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal bool m_AllowSwitchOff;
        [NonSerialized] List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
        public void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }
        /// <summary>
        /// No check that the toggle belongs to this group, unlike Unity, which throws an
        /// ArgumentException for a toggle that is not registered.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray()) if (!ReferenceEquals(t, toggle) && t.isOn) t.isOn = false;
        }
        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff; m_AllowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
            m_AllowSwitchOff = old;
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        internal string m_Text = "";
        internal Text m_TextComponent;
        internal Graphic m_Placeholder;
        internal int m_CharacterLimit;
        internal ContentType m_ContentType;
        internal LineType m_LineType;
        internal SubmitEvent m_OnEndEdit = new SubmitEvent();
        internal OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        internal bool m_ReadOnly;

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool isFocused { get; private set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\r", "");
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', value.Length) : value;
            if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }
        // What the host's "type" command does: focus, enter the text, end the edit.
        internal void TypeText(string value)
        {
            // Typing here ignores readOnly and interactable, unlike Unity, where a read-only or
            // non-interactable field takes no keyboard input.
            isFocused = true;
            // Only integer fields are filtered in this stub; Unity also validates decimal,
            // alphanumeric, name, email and pin fields as characters are entered.
            if (m_ContentType == ContentType.IntegerNumber)
            {
                // An integer field takes only digits and a leading minus sign.
                string kept = "";
                foreach (char c in value) if (c >= '0' && c <= '9' || c == '-' && kept.Length == 0) kept += c;
                value = kept;
            }
            SetText(value, true);
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isFocused = true; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        internal float m_MinValue, m_MaxValue = 1, m_Value;
        internal bool m_WholeNumbers;
        internal Direction m_Direction;
        internal RectTransform m_FillRect, m_HandleRect;
        internal SliderEvent m_OnValueChanged = new SliderEvent();
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0 : (value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01(value); }
        }
        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            // The fill and handle rects are not moved when the value changes; Unity repositions
            // them to match.
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        internal RectTransform m_Content, m_Viewport;
        internal bool m_Horizontal = true, m_Vertical = true, m_Inertia = true;
        internal MovementType m_MovementType = MovementType.Elastic;
        internal Vector2 m_Normalized = new Vector2(0, 1);
        internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>
        /// A stored value only: the content is never moved and the value does not follow the
        /// content's size; Unity derives it from the content and viewport bounds and moves the
        /// content when it is set.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set { if (m_Normalized != value) { m_Normalized = value; m_OnValueChanged.Invoke(value); } }
        }
        public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
        public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
    }


    /// <summary>
    /// Empty body: Unity's GraphicRaycaster finds the graphics under the pointer, while this one
    /// hit-tests nothing.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour { }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    /// <summary>
    /// Layout groups here only store their settings and never place their children; Unity's arrange
    /// the child rects during layout.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        internal RectOffset m_Padding = new RectOffset();
        internal TextAnchor m_ChildAlignment;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        internal Vector2 m_CellSize = new Vector2(100, 100), m_Spacing;
        internal Corner m_StartCorner;
        internal Axis m_StartAxis;
        internal Constraint m_Constraint;
        internal int m_ConstraintCount = 2;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }
        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }
    }
}
