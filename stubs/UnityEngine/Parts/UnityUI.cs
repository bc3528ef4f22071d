// Stand-in of the Unity engine (4.6), host side (not Unity API): what a player's pointer and keyboard
// would do to the uGUI controls, for the host's `click`/`type`/`drag` commands, and a one-line
// description of an object's UI state for `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class UnityUI
    {
        private static string PathOf(GameObject go)
        {
            if (go == null)
            {
                return "(null)";
            }
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.gameObject.name + "/" + path;
            }
            return path;
        }

        /// <summary>Why pointer events can't reach the object (inactive, or a CanvasGroup above blocks them), or null.</summary>
        public static string Blocker(GameObject go)
        {
            if (go == null)
            {
                return "no such object";
            }
            if (!go.activeInHierarchy)
            {
                return "not active";
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null)
                {
                    if (!g.blocksRaycasts)
                    {
                        return "CanvasGroup " + t.gameObject.name + " blocks pointer events";
                    }
                    if (g.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return null;
        }

        private static PointerEventData Pointer(GameObject go)
        {
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(null, go.transform.position);
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = pos,
                pressPosition = pos,
                clickCount = 1,
                clickTime = Time.unscaledTime,
            };
        }

        /// <summary>
        /// A left click on the object, as the EventSystem sends it: pointer enter, down, up and click,
        /// each to the object or its nearest parent handling it. Returns false (and logs why) if the
        /// object can't receive pointer events, nothing handled the click, or the control that got it
        /// is not interactable (a Button then doesn't fire; EventTriggers still get their events).
        /// </summary>
        public static bool Click(GameObject go)
        {
            string blocker = Blocker(go);
            if (blocker != null)
            {
                UnityRuntime.Log("UI: can't click " + PathOf(go) + ": " + blocker);
                return false;
            }
            PointerEventData data = Pointer(go);
            // the control's state as the click finds it (the click may hide it, e.g. a popup's choice)
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            Selectable control = clickHandler != null ? clickHandler.GetComponent<Selectable>() : go.GetComponent<Selectable>();
            bool usable = control == null || (control.IsInteractable() && control.IsActive());
            data.pointerEnter = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
            data.eligibleForClick = true;
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler)
                ?? clickHandler;
            GameObject up = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            bool clicked = false;
            if (data.eligibleForClick && clickHandler != null)
            {
                clicked = ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            if (!clicked && data.pointerPress == null && up == null)
            {
                UnityRuntime.Log("UI: nothing at " + PathOf(go) + " takes a click");
                return false;
            }
            if (!usable)
            {
                UnityRuntime.Log("UI: " + PathOf(control.gameObject) + " is not interactable");
                return false;
            }
            return true;
        }

        /// <summary>Pointer enter (hover) on the object.</summary>
        public static bool Enter(GameObject go)
        {
            if (Blocker(go) != null) return false;
            return ExecuteEvents.ExecuteHierarchy(go, Pointer(go), ExecuteEvents.pointerEnterHandler) != null;
        }

        /// <summary>Pointer exit from the object.</summary>
        public static bool Exit(GameObject go)
        {
            if (go == null) return false;
            return ExecuteEvents.ExecuteHierarchy(go, Pointer(go), ExecuteEvents.pointerExitHandler) != null;
        }

        /// <summary>A left-button drag of the object by (dx, dy) screen pixels: down, begin drag, drag, end drag, up.</summary>
        public static bool Drag(GameObject go, Vector2 delta)
        {
            string blocker = Blocker(go);
            if (blocker != null)
            {
                UnityRuntime.Log("UI: can't drag " + PathOf(go) + ": " + blocker);
                return false;
            }
            PointerEventData data = Pointer(go);
            data.eligibleForClick = true;
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag == null)
            {
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                UnityRuntime.Log("UI: nothing at " + PathOf(go) + " can be dragged");
                return false;
            }
            data.dragging = true;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            data.delta = delta;
            data.position = data.pressPosition + delta;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            return true;
        }

        /// <summary>Drags the object onto where another object is on screen.</summary>
        public static bool DragTo(GameObject go, GameObject target)
        {
            if (go == null || target == null)
            {
                return false;
            }
            Vector2 from = RectTransformUtility.WorldToScreenPoint(null, go.transform.position);
            Vector2 to = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
            return Drag(go, to - from);
        }

        /// <summary>
        /// Typing into an InputField: select it (fires the Select/PointerDown triggers), set the text
        /// (onValueChange), then end editing (onEndEdit). False if the object has no usable InputField.
        /// </summary>
        public static bool Type(GameObject go, string text)
        {
            InputField field = go != null ? go.GetComponent<InputField>() : null;
            if (field == null)
            {
                UnityRuntime.Log("UI: " + PathOf(go) + " has no InputField");
                return false;
            }
            string blocker = Blocker(go);
            if (blocker != null || !field.IsInteractable() || !field.enabled)
            {
                UnityRuntime.Log("UI: can't type into " + PathOf(go) + ": " + (blocker ?? "not interactable"));
                return false;
            }
            PointerEventData data = Pointer(go);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            if (EventSystem.current == null)
            {
                ExecuteEvents.Execute(go, new BaseEventData(null), ExecuteEvents.selectHandler);
            }
            field.ActivateInputField();
            field.text = text ?? string.Empty;
            field.DeactivateInputField();
            return true;
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? string.Empty).Replace("\n", "\\n") + "\"";
        }

        /// <summary>The UI state of one object's components, e.g. `Text "OK"`, `Button (not interactable)`, `Toggle on`.</summary>
        public static string Describe(GameObject go)
        {
            if (go == null)
            {
                return string.Empty;
            }
            List<string> parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                string off = b != null && !b.enabled ? " (disabled)" : string.Empty;
                if (c is InputField)
                {
                    InputField f = (InputField)c;
                    parts.Add("InputField " + Quote(f.contentType == InputField.ContentType.Password || f.inputType == InputField.InputType.Password ? new string('*', f.text.Length) : f.text) + (f.IsInteractable() ? string.Empty : " (not interactable)") + off);
                }
                else if (c is Toggle)
                {
                    Toggle t = (Toggle)c;
                    parts.Add("Toggle " + (t.isOn ? "on" : "off") + (t.IsInteractable() ? string.Empty : " (not interactable)") + off);
                }
                else if (c is Slider)
                {
                    Slider s = (Slider)c;
                    parts.Add("Slider " + s.value.ToString("0.###", CultureInfo.InvariantCulture) + (s.IsInteractable() ? string.Empty : " (not interactable)") + off);
                }
                else if (c is Button)
                {
                    Button bt = (Button)c;
                    parts.Add("Button" + (bt.IsInteractable() ? string.Empty : " (not interactable)") + off);
                }
                else if (c is Text)
                {
                    parts.Add("Text " + Quote(((Text)c).text) + off);
                }
                else if (c is Image)
                {
                    Image i = (Image)c;
                    string s = "Image";
                    if (i.sprite != null) s += " " + i.sprite.name;
                    if (i.type == Image.Type.Filled || i.fillAmount < 1f) s += " fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
                    parts.Add(s + off);
                }
                else if (c is RawImage)
                {
                    RawImage r = (RawImage)c;
                    parts.Add("RawImage" + (r.texture != null ? " " + r.texture.name : string.Empty) + off);
                }
                else if (c is TextMesh)
                {
                    parts.Add("TextMesh " + Quote(((TextMesh)c).text));
                }
                else if (c is CanvasGroup)
                {
                    CanvasGroup g = (CanvasGroup)c;
                    if (!g.interactable || !g.blocksRaycasts || g.alpha < 1f)
                    {
                        parts.Add("CanvasGroup" + (g.interactable ? string.Empty : " not-interactable") + (g.blocksRaycasts ? string.Empty : " no-raycasts") + " alpha " + g.alpha.ToString("0.##", CultureInfo.InvariantCulture));
                    }
                }
            }
            return string.Join(", ", parts);
        }
    }
}
