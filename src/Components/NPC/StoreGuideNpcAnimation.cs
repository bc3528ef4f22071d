/*
 * Plays a store guide message on a fresh NPC with its text panel shown and reports the wrapper
 * object when the subtitles finish. Unlike the other wrappers, it subscribes after Init and first
 * clears the event's runtime listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Components.NPC
{
    public class StoreGuideNpcAnimation : MonoBehaviour
    {
        private const string csRes = "StoreGuideNpcAnimation";

        private NpcAnimation m_NpcAnimation;
        private UnityAction<GameObject> m_OnCompletionEvent;

        private void init(string message, UnityAction<GameObject> onCompletion)
        {
            m_OnCompletionEvent = onCompletion;

            m_NpcAnimation = NpcAnimation.CreateNpc();
            m_NpcAnimation.transform.SetParent(transform);
            m_NpcAnimation.TextBack.SetActive(true);
            m_NpcAnimation.Init(message);
            // Leaves this component's handler as the only listener added in code on the freshly
            // created NPC.
            m_NpcAnimation.OnSubtitlesCompletionEvent.RemoveAllListeners();
            m_NpcAnimation.OnSubtitlesCompletionEvent.AddListener(OnSubtitlesCompletion);
        }

        public void OnSubtitlesCompletion()
        {
            if (m_OnCompletionEvent != null)
            {
                m_OnCompletionEvent(gameObject);
            }
        }

        public static GameObject CreateInstance(string message, UnityAction<GameObject> onCompletion)
        {
            GameObject prefab = NpcAnimation.CreateNpcAnimation(csRes);

            StoreGuideNpcAnimation npcAnimation = prefab.GetComponent<StoreGuideNpcAnimation>();
            npcAnimation.init(message, onCompletion);

            return prefab;
        }
    }
}
