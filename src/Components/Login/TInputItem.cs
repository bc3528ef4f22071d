/*
 * Wraps one login input field. It highlights the field on pointer down and restores the original
 * color when editing ends. Text is trimmed whenever editing ends or Text is set, so input made
 * only of spaces ends up empty and IsValid rejects it. Init must run first, because it records the
 * default color and hooks up the events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GameBase.EngineImport;
using GameBase;

namespace Components.Login
{
    [Serializable]
    public class TInputItem
    {
        public InputField InputFieldItem;

        public Color InputColor = new Color(1f, 0.96f, 0.7f);

        private Color m_DefaultInputColor;

        /// <summary>
        /// The caller's action runs when the field is selected; the pointer-down highlight is
        /// handled here.
        /// </summary>
        public void Init(UnityAction<BaseEventData> action)
        {
            m_DefaultInputColor = InputFieldItem.image.color;
            InputFieldItem.onEndEdit.AddListener(DoEndEdit);
            UnityImport.AddUIEventTrigger(InputFieldItem.gameObject, EventTriggerType.Select, action);
            UnityImport.AddUIEventTrigger(InputFieldItem.gameObject, EventTriggerType.PointerDown, OnPointerDownEvent);
        }

        public void OnPointerDownEvent(BaseEventData eventData)
        {
            InputFieldItem.image.color = InputColor;
        }

        public bool IsValid
        {
            get
            {
                return !String.IsNullOrEmpty(this.Text);
            }
        }

        private void DoEndEdit(string value)
        {
            InputFieldItem.image.color = m_DefaultInputColor;
            TextTrim();
        }

        /// <summary>
        /// Writes back only when trimming changed the text, for example "  bob " becomes "bob".
        /// </summary>
        private void TextTrim()
        {
            if (InputFieldItem.text == null)
            {
                return;
            }

            string trimValue = InputFieldItem.text.Trim();
            if (!SysImport.strIsEqual(trimValue, InputFieldItem.text))
            {
                InputFieldItem.text = trimValue;
            }
        }

        public string Text
        {
            get
            {
                return InputFieldItem.text;
            }

            set
            {
                InputFieldItem.text = value;
                TextTrim();
            }
        }
    }
}
