/*
 * Holds the data objects passed between RegisterComm and the registration UI, plus two UI items.
 * TPasswordItem checks a password field and its confirmation together, locally, and TAgreementItem
 * wires the agreement panel's buttons and text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameBase;

namespace Components.Register
{
    /// <summary>
    /// Filled by LitJson from the user-name response, so the field names must match the response
    /// keys.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, Feature="all", ApplyToMembers=true)]
    public class VerifyUserSubData
    {
        public bool available;
        public string[] list;
    }
    
    /// <summary>
    /// 隐私协议下载时，需要传递给相关处理函数的结构体
    /// </summary>
    public class TAgreementData
    {
        /// <summary>
        /// 是否下载成功新版本。
        /// </summary>
        public bool changed;

        /// <summary>
        /// Stays empty unless a newer agreement was downloaded.
        /// </summary>
        public string text = String.Empty;

        /// <summary>
        /// 出错信息。
        /// </summary>
        public string message = String.Empty;
    }

    /// <summary>
    /// 验证码信息，验证码获取时返回的相关对象信息
    /// </summary>
    public class TCodeData
    {
        public Texture2D tex;

        public bool valid;

        /// <summary>
        /// Code as typed by the user.
        /// </summary>
        public string code = string.Empty;

        /// <summary>
        /// Taken from the SET-COOKIE header of the refresh response and sent back with each code
        /// check.
        /// </summary>
        public string token = string.Empty;

        /// <summary>
        /// Server key used to build the image address.
        /// </summary>
        public string key = string.Empty;

        public string message = string.Empty;
    }

    /// <summary>
    /// 注册结果
    /// </summary>
    public class TRegisterResult
    {
        public bool isSucc;

        public string userName = string.Empty;

        /// <summary>
        /// Plain-text password as entered, not the hash that was sent.
        /// </summary>
        public string password = string.Empty;

        public string message = string.Empty;
    }

    /// <summary>
    /// 用来显示并输入密码、重复输入密码等可输入的对象节点
    /// </summary>
    [Serializable]
    public class TPasswordItem : TCheckItem
    {
        /// <summary>
        /// 与InputFieldItem对应，确认框对象
        /// </summary>
        public InputField InputFieldConfirm;

        /// <summary>
        /// 确认框对象的默认颜色值
        /// </summary>
        private Color m_DefaultConfirmColor;

        /// <summary>
        /// Validates whichever field finished editing against the other one: the text must pass
        /// IsPasswordValid and equal the other field. While the other field is still empty, the
        /// result is invalid with no error, so the hint is hidden rather than showing a mismatch.
        /// </summary>
        private void OnSubmitEvent(InputField sender, string text)
        {
            InputField inputField = sender != InputFieldItem ? InputFieldItem : InputFieldConfirm;
            string other = inputField.text;
            other = other == null ? other : other.Trim();

            string error = string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                m_IsCheckValid = false;
                return ;
            }

            m_IsCheckValid = RegisterComm.IsPasswordValid(text, out error);
            if (m_IsCheckValid)
            {
                m_IsCheckValid = SysImport.strIsEqual(other, text);
                if (!m_IsCheckValid && !string.IsNullOrEmpty(other))
                {
                    error = GameMsgBase.csRegNotMatchPasswords;
                }
            }

            this.SetCheckResult(m_IsCheckValid, error);
        }

        /// <summary>
        /// The delegate is stored, but this class's submit path never reaches
        /// processInputFieldSubmitEvent, so it is not called here.
        /// </summary>
        public override void Init(CheckValidDelegate checkDelegate)
        {
            base.Init(checkDelegate);

            m_DefaultConfirmColor = InputFieldConfirm.image.color;

            InputFieldConfirm.onEndEdit.AddListener(OnConfirmSubmitEvent);
            GameBase.EngineImport.UnityImport.AddUIEventTrigger(InputFieldConfirm.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerDown, OnConfirmPointerDownEvent);
        }

        /// <summary>
        /// Unlike the base version, an invalid result with an empty error hides the hint.
        /// </summary>
        public override void SetCheckResult(bool isValid, string error)
        {
            m_IsCheckValid = isValid;
            if (!this.IsValid && !string.IsNullOrEmpty(error))
            {
                this.SetHint(error);
            }
            else
            {
                this.setHintIsVisible(false);
            }        
        }

        public void OnConfirmPointerDownEvent(UnityEngine.EventSystems.BaseEventData eventData)
        {
            InputFieldConfirm.image.color = this.InputColor;
        }

        public void OnConfirmSubmitEvent(string text)
        {
            text = text == null ? text : text.Trim();
            InputFieldConfirm.text = text;

            InputFieldConfirm.image.color = m_DefaultConfirmColor;

            this.OnSubmitEvent(InputFieldConfirm, text);
        }

        /// <summary>
        /// Replaces the base logic completely: there is no repeat-skip and no delegate call, only
        /// the local pair check.
        /// </summary>
        protected override void OnSubmitEvent(string text)
        {
            InputFieldItem.image.color = m_DefaultInputColor;
            text = text == null ? text : text.Trim();
            InputFieldItem.text = text;

            this.OnSubmitEvent(InputFieldItem, text);
        }
    }

    [Serializable]
    public class TAgreementItem
    {
        public Button BtnRefuse;
        public Button BtnAccept;
        public Text AgreementText;

        public void Init(UnityAction refusehDelegate, UnityAction accepthDelegate)
        {
            BtnRefuse.onClick.AddListener(refusehDelegate);
            BtnAccept.onClick.AddListener(accepthDelegate);
        }

        public void SetText(string text)
        {
            AgreementText.text = text;   
            // Re-aligns the text to the top of its parent after the content changes.
            GameBase.EngineImport.UnityImport.SetTextTopAlign(AgreementText, (RectTransform)AgreementText.transform.parent);
        }
    }
}
