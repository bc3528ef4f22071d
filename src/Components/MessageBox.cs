/*
 * Shows a text panel that slides down from above the top of the screen, stays for IdleTime seconds
 * or until closed while idle, slides back up, then raises CompletionEvents and destroys itself.
 * ShowMessage fills in the text and callback before Start runs, so the slide-in already sees them.
 * Every movement bumps m_SectionId before starting doMoving, and an older coroutine stops once the
 * id changes. Only a finished slide-out fires completion.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using GameBase.EngineImport;

namespace Components
{
    public class MessageBox : MonoBehaviour
    {
        private const string csPrefabName = "MessageBox";
        private const float csInterval = 0.01f;

        /// <summary>
        /// Listeners get the box and the callback object passed to ShowMessage.
        /// </summary>
        [System.Serializable]
        public class TMessageBoxEvents : UnityEvent<MessageBox, object>
        {

        }

        private enum TMessageState
        {
            msNone,
            msShowing,
            msIdle,
            msHiding
        }

        public RectTransform BackTransform;
        public Text TextMessage;
        public TMessageBoxEvents CompletionEvents = new TMessageBoxEvents();

        public float AnimationTime = 0.2f;
        public float IdleTime = 8.0f;

        private object m_Callback;
        private float m_ElapsedTime;

        private TMessageState m_State;
        /// <summary>
        /// Every new movement increments it; a doMoving run holding an older id stops moving the
        /// panel and skips its final step.
        /// </summary>
        private int m_SectionId;

        // Use this for initialization
        void Start()
        {
            m_State = TMessageState.msShowing;
            m_SectionId++;
            StartCoroutine(doMoving(getHidingTarget(), getShowingTarget(), AnimationTime, TMessageState.msIdle, m_SectionId));
        }

        // Update is called once per frame
        void Update()
        {
            switch (m_State)
            {
                case TMessageState.msIdle:
                    {
                        m_ElapsedTime += Time.deltaTime;
                        if (m_ElapsedTime >= IdleTime)
                        {
                            m_SectionId++;
                            m_State = TMessageState.msHiding;
                            StartCoroutine(doMoving(getShowingTarget(), getHidingTarget(), AnimationTime, TMessageState.msHiding, m_SectionId));
                            m_ElapsedTime = 0.0f;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// factor maps elapsed time to the lerp fraction: with length 0.2 it is 5, so after 0.1 s
        /// the panel is halfway. A length of 0 skips the loop and snaps to dst.
        /// </summary>
        private IEnumerator doMoving(Vector3 src, Vector3 dst, float length, TMessageState target, int sectionId)
        {
            float deltaTime = 0.0f;
            float factor = 1.0f / length;

            while (deltaTime < length && m_SectionId == sectionId)
            {
                yield return new WaitForSeconds(csInterval);
                if (m_SectionId == sectionId)
                {
                    deltaTime += Time.deltaTime;
                    Vector3 pos = Vector3.Lerp(src, dst, deltaTime * factor);
                    BackTransform.position = pos;
                }
            }

            if (m_SectionId == sectionId)
            {
                BackTransform.position = dst;
                m_State = target;

                // State is already msHiding during the slide-out, so reaching it here means the
                // slide-out finished: listeners run, then the object is destroyed.
                if (m_State == TMessageState.msHiding)
                {
                    if (CompletionEvents != null)
                    {
                        CompletionEvents.Invoke(this, m_Callback);
                    }

                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// The panel's bottom edge lands at Screen.height minus 1.5 times the text's offset above
        /// the panel bottom, minus the scaled text height. With height 1000, offset 20,
        /// preferredHeight 40 and scale 1, it sits at 930, leaving 70 px visible.
        /// </summary>
        private Vector3 getShowingTarget()
        {
            RectTransform textTransform = TextMessage.GetComponent<RectTransform>();
            Vector3 textPos = RectTransformUtility.WorldToScreenPoint(null, textTransform.position);

            Rect screenRect = BackTransform.GetScreenRect(null);
            float value = textPos.y - screenRect.yMin;

            Vector2 pos = screenRect.center;
            pos.y = Screen.height - value * 1.5f - TextMessage.preferredHeight * GameBase.EngineImport.GUIFormManager.Instance.ScreenScales.y + screenRect.height * 0.5f;

            Vector3 ret;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(BackTransform, pos, null, out ret);

            return ret;
        }

        /// <summary>
        /// The centre sits half a panel above the screen top, so the panel is fully out of view.
        /// </summary>
        private Vector3 getHidingTarget()
        {
            Rect screenRect = BackTransform.GetScreenRect(null);

            Vector2 pos = screenRect.center;
            pos.y = Screen.height + screenRect.height * 0.5f;

            Vector3 ret;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(BackTransform, pos, null, out ret);

            return ret;
        }

        public void OnButtonCloseClicked()
        {
            // Taps while showing or hiding are ignored.
            if (m_State == TMessageState.msIdle)
            {
                m_SectionId++;
                m_State = TMessageState.msHiding;
                StartCoroutine(doMoving(getShowingTarget(), getHidingTarget(), AnimationTime, TMessageState.msHiding, m_SectionId));
                m_ElapsedTime = 0.0f;
            }
        }

        /// <summary>
        /// Nothing tracks earlier boxes, so several can exist at once; a null action adds no
        /// listener.
        /// </summary>
        public static void ShowMessage(string text, UnityAction<MessageBox, object> action, object callback = null)
        {
            GameObject prefab = Resources.Load<GameObject>(csPrefabName);
            GameObject obj = (GameObject)GameObject.Instantiate(prefab);
            MessageBox msgBox = obj.GetComponent<MessageBox>();
            msgBox.TextMessage.text = text;
            msgBox.m_Callback = callback;
            if (action != null)
            {
                msgBox.CompletionEvents.AddListener(action);
            }
        }
    }
}
