/*
 * Shows one store pop-up of one of three kinds: a confirmation with OK and Cancel, or a success or
 * failure notice with a close button. A static Show method loads the prefab, attaches the listener
 * and tag, then sets the texts and which controls are visible. Update moves the pop-up from a
 * short showing phase to idle, where buttons work and notices close themselves. Closing invokes
 * CompletionEvents once, then destroys the object.
 */
using GameBase;

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Components
{
    /// <summary>
    /// Caller-chosen values passed back unchanged to the completion listener, so it can tell which
    /// request the pop-up answered.
    /// </summary>
    public class TStorePopupTag
    {
        public string stringTag = String.Empty;
        public int intTag = -1;
        public float floatTag = 0.0f;
        public Boolean boolTag = false;
        public System.Object objectTag = null;
    }

    public class StorePopup : MonoBehaviour
    {
        private const string csPrefabName = "StorePopup";
        public GameObject BtnClose;
        public GameObject BtnOK;
        public GameObject BtnCancel;
        public GameObject FailFlag;
        public GameObject SuccFlag;

        public Text TextInfo;
        public Text TextHint;
        public Text TextQuery;

        [Serializable]
        public class TCompletionEvents : UnityEvent<StorePopup, bool, TStorePopupTag> { };

        public TCompletionEvents CompletionEvents;

        private enum TMessageType
        {
            mtConfirm,
            mtSuccess,
            mtFail,
        }

        private enum TMessageState
        {
            msNone,
            msShowing,
            msIdle,
            msHiding,
        }

        /// <summary>
        /// show runs right after instantiation and before Start, so when Start re-applies
        /// visibility the type is already set.
        /// </summary>
        private TMessageType m_Type = TMessageType.mtSuccess;
        private TMessageState m_State = TMessageState.msNone;
        /// <summary>
        /// Holds the caller's tag, not a delegate, and passes it back as the third event argument.
        /// </summary>
        private TStorePopupTag m_Callback = null;
        private float m_ElapsedSec = 0;

        public float IdleSec = 8.0f;
        public float ShowingSec = 0.3f;


        void Start()
        {
            initSprites();
        }

        void Update()
        {
            if (m_State != TMessageState.msNone)
            {
                m_ElapsedSec += UnityEngine.Time.deltaTime;
                switch (m_State)
                {
                    case TMessageState.msShowing:
                        if (m_ElapsedSec >= ShowingSec)
                        {
                            m_State = TMessageState.msIdle;
                            // Overshoot carries into idle time: with ShowingSec 0.3 and a frame
                            // reaching 0.35, idle starts at 0.05.
                            m_ElapsedSec -= ShowingSec;
                        }
                        break;

                    case TMessageState.msIdle:
                        // Confirm boxes wait for a button, while success and failure boxes close
                        // as not confirmed after IdleSec (8 s by default).
                        if (m_ElapsedSec >= IdleSec && m_Type != TMessageType.mtConfirm)
                        {
                            processClosing(false);
                        }
                        break;
                }
            }
        }

        private void initSprites()
        {
            BtnOK.SetActive(m_Type == TMessageType.mtConfirm);
            BtnCancel.SetActive(m_Type == TMessageType.mtConfirm);
            BtnClose.SetActive(m_Type == TMessageType.mtFail || m_Type == TMessageType.mtSuccess);
            FailFlag.SetActive(m_Type == TMessageType.mtFail);
            SuccFlag.SetActive(m_Type == TMessageType.mtSuccess);
        }

        private void processClosing(Boolean isConfirmed)
        {
            // Only idle pop-ups close, so clicks during the showing phase are ignored, and the
            // switch to hiding keeps a second close from invoking listeners twice.
            if (m_State == TMessageState.msIdle)
            {
                m_State = TMessageState.msHiding;
                m_ElapsedSec = 0.0f;
                if (CompletionEvents != null)
                {
                    // Listeners run before Destroy takes effect at the end of the frame, so they
                    // can still read the pop-up.
                    CompletionEvents.Invoke(this, isConfirmed, m_Callback);
                }
                GameObject.Destroy(gameObject);
                Resources.UnloadUnusedAssets();
            }
        }

        private void show(TMessageType messageType, string query, string info)
        {
            m_State = TMessageState.msShowing;
            m_ElapsedSec = 0.0f;
            m_Type = messageType;

            // Confirm boxes put the query and the hint in their own fields, while success and
            // failure boxes use only TextInfo and ignore the query.
            switch (m_Type)
            {
                case TMessageType.mtConfirm:
                    TextQuery.text = query;
                    TextHint.text = info;
                    break;

                case TMessageType.mtFail:
                case TMessageType.mtSuccess:
                    TextInfo.text = info;
                    break;

                default:
                    break;
            }

            initSprites();
        }

        public void OnButtonOkClicked()
        {
            processClosing(true);
        }

        public void OnButtonCloseClicked()
        {
            processClosing(false);
        }

        public void OnButtonCancelClicked()
        {
            processClosing(false);
        }


        private static StorePopup Create(UnityAction<StorePopup, bool, TStorePopupTag> action, TStorePopupTag tag)
        {
            GameObject obj = UnityEngine.Resources.Load<GameObject>(csPrefabName);
            GameObject go = (GameObject)(GameObject.Instantiate(obj));
            StorePopup sp = go.GetComponent<StorePopup>();
            sp.m_Callback = tag;
            if (action != null)
            {
                // A prefab without a serialized event gets a fresh one, and any listeners set in
                // the prefab stay and run alongside action.
                if (sp.CompletionEvents == null)
                {
                    sp.CompletionEvents = new TCompletionEvents();
                }
                sp.CompletionEvents.AddListener(action);
            }

            return sp;
        }

        public static void ShowConfirmBox(string query, string hint, UnityAction<StorePopup, bool, TStorePopupTag> action,
            TStorePopupTag tag)
        {
            StorePopup sp = Create(action, tag);
            sp.show(TMessageType.mtConfirm, query, hint);
        }

        public static void ShowFailBox(string info, UnityAction<StorePopup, bool, TStorePopupTag> action,
            TStorePopupTag tag)
        {
            StorePopup sp = Create(action, tag);
            sp.show(TMessageType.mtFail, string.Empty, info);
        }

        public static void ShowSuccessBox(string info, UnityAction<StorePopup, bool, TStorePopupTag> action,
            TStorePopupTag tag)
        {
            StorePopup sp = Create(action, tag);
            sp.show(TMessageType.mtSuccess, string.Empty, info);
        }
    }
}
