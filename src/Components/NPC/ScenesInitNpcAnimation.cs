/*
 * Plays a message on a fresh NPC with its subtitle panel shown and reports the wrapper object once
 * all subtitles are done. CreateInstance loads the wrapper prefab. init subscribes to the NPC's
 * completion event before handing over the message, which the NPC parses in its own Start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Components.NPC
{
    public class ScenesInitNpcAnimation : MonoBehaviour
    {
        private const string csRes = "ScenesInitNpcAnimation";

        private UnityAction<GameObject> m_OnCompletion;

        private NpcAnimation m_NpcAnimation;

        /// <summary>
        /// Called from NpcAnimation.processSubtitlesCompletion after the text panel has been
        /// cleared and hidden.
        /// </summary>
        private void onSubtitlesCompletion()
        {
            if (m_OnCompletion != null)
            {
                m_OnCompletion(gameObject);
            }
        }

        private void init(string message, UnityAction<GameObject> onCompletion)
        {
            m_OnCompletion = onCompletion;

            m_NpcAnimation = NpcAnimation.CreateNpc();
            m_NpcAnimation.OnSubtitlesCompletionEvent.AddListener(onSubtitlesCompletion);
            m_NpcAnimation.transform.SetParent(transform);
            m_NpcAnimation.TextBack.SetActive(true);
            m_NpcAnimation.Init(message);
        }

        public static GameObject CreateInstance(string message, UnityAction<GameObject> onCompletion)
        {
            GameObject prefab = NpcAnimation.CreateNpcAnimation(csRes);

            ScenesInitNpcAnimation npcAnimation = prefab.GetComponent<ScenesInitNpcAnimation>();
            npcAnimation.init(message, onCompletion);

            return prefab;
        }
    }
}
