/*
 * A popup notification built from the "MessageHintBox" resource prefab. instance creates a copy,
 * sets its notification type and text, and returns the component, or null when the prefab is
 * missing. OK and Close clicks both raise ClickEvents with the box, its type and the pressed
 * button. The box stays open until destroy is called.
 */
#region

using UnityEngine;
using UnityEngine.UI;
using GameBase;

#endregion

namespace Components.Notification
{
    public class MessageHintBox : MonoBehaviour
    {
        public Button BtnClose;
        public Button BtnOK;
        private TNotificationType m_NotificationType = TNotificationType.ntMessage;

        public Text text;

        public TMessageBoxEvents ClickEvents = new TMessageBoxEvents();

        private const string csMessageBox = "MessageHintBox";

        private void Start()
        {
            BtnOK.onClick.AddListener(OnBtnOKClicked);
            BtnClose.onClick.AddListener(OnBtnCloseClicked);
        }


        //===================================================================

        private TNotificationType NotificationType
        {
            get { return m_NotificationType; }
            set { m_NotificationType = value; }
        }

        private void OnBtnOKClicked()
        {
            ClickEvents.Invoke(this, NotificationType, TMessageBoxResult.mrOK);
        }

        private void OnBtnCloseClicked()
        {
            ClickEvents.Invoke(this, NotificationType, TMessageBoxResult.mrClose);
        }

        //===================================================================

        public static MessageHintBox instance(TNotificationType notificationType, string upgradeInfo)
        {
            var prefabGO = Resources.Load<GameObject>(csMessageBox);
            if (prefabGO != null)
            {
                var newGO = (GameObject) MonoBehaviour.Instantiate(prefabGO);
                // Assumes the prefab's root carries a MessageHintBox whose text field is assigned.
                var info = newGO.GetComponent<MessageHintBox>();
                info.NotificationType = notificationType;
                info.text.text = upgradeInfo;
                return info;
            }
            return null;
        }

        public static void destroy(MessageHintBox sender)
        {
            // Destroys the whole GameObject, not just this component.
            Object.Destroy(sender.gameObject);
        }
    }
}
