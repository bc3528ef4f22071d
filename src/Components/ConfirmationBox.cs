/*
 * Shows a one-shot dialog. Each ShowMessage call instantiates a new box from the "ConfirmationBox"
 * prefab, sets its buttons and text, and attaches the caller's handler. Any button click invokes
 * CompletionEvents with a flag and the stored callback object, then the box destroys itself. The
 * Close and Cancel buttons pass false and the OK button passes true. Boxes share no state, so
 * several can be open at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Components
{
    public class ConfirmationBox : MonoBehaviour
    {
        private const string csPrefabName = "ConfirmationBox";

        public Text TextMessage;

        public Button BtnClose;

        public Button BtnOK;

        public Button BtnCancel;

        /// <summary>
        /// An opaque value given to ShowMessage and passed back unchanged to the completion
        /// handler.
        /// </summary>
        private object m_Callback;

        [HideInInspector]
        public TConfirmationBoxEvents CompletionEvents = new TConfirmationBoxEvents();

        private void Awake()
        {
            BtnOK.onClick.AddListener(OnButtonOkClicked);
            BtnClose.onClick.AddListener(OnButtonCloseClicked);
            BtnCancel.onClick.AddListener(OnButtonCloseClicked);
        }

        public void OnButtonCloseClicked()
        {
            processClosing(false);
        }

        public void OnButtonOkClicked()
        {
            processClosing(true);
        }

        /// <summary>
        /// Cancel is visible only for YesNo. For Yes, OK is centered horizontally and keeps its y
        /// and z; other layouts leave OK where the prefab placed it.
        /// </summary>
        public void ResetBoxButtons(ConfirmationBoxButtons buttons)
        {
            BtnCancel.gameObject.SetActive(buttons == ConfirmationBoxButtons.YesNo);

            if (buttons == ConfirmationBoxButtons.Yes)
            {
                RectTransform okRectTransform = BtnOK.GetComponent<RectTransform>();
                okRectTransform.localPosition = new Vector3(0, okRectTransform.localPosition.y, okRectTransform.localPosition.z);
            }
        }

        /// <summary>
        /// The handlers run before the box is destroyed.
        /// </summary>
        private void processClosing(bool isConfirmed)
        {
            if (CompletionEvents != null)
            {
                CompletionEvents.Invoke(isConfirmed, m_Callback);
            }

            UnityEngine.Object.Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Always uses the YesNo layout; a null action leaves the box with no listener.
        /// </summary>
        public static void ShowMessage(string text, UnityAction<bool, object> action, object callback = null)
        {
            GameObject confirmBoxPrefab = Resources.Load<GameObject>(csPrefabName);
            GameObject confirmBoxObj = (GameObject)GameObject.Instantiate(confirmBoxPrefab);
            ConfirmationBox confirmBox = confirmBoxObj.GetComponent<ConfirmationBox>();
            
            // Reset Buttons
            confirmBox.ResetBoxButtons(ConfirmationBoxButtons.YesNo);
            confirmBox.m_Callback = callback;

            confirmBox.TextMessage.text = text;
            if (action != null)
            {
                confirmBox.CompletionEvents.AddListener(action);
            }
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses the button layout.
        /// </summary>
        public static void ShowMessage(
            string text, 
            UnityAction<bool, object> action, 
            ConfirmationBoxButtons buttons,
            object callback = null
            )
        {
            GameObject confirmBoxPrefab = Resources.Load<GameObject>(csPrefabName);
            GameObject confirmBoxObj = (GameObject)GameObject.Instantiate(confirmBoxPrefab);
            ConfirmationBox confirmBox = confirmBoxObj.GetComponent<ConfirmationBox>();
            
            // Reset Buttons
            confirmBox.ResetBoxButtons(buttons);
            confirmBox.m_Callback = callback;

            confirmBox.TextMessage.text = text;
            if (action != null)
            {
                confirmBox.CompletionEvents.AddListener(action);
            }
        }

        [Serializable]
        public class TConfirmationBoxEvents : UnityEvent<bool, object>
        {
        }
    }
}
