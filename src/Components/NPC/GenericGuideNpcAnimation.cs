/*
 * Wraps a guide NPC so callers get back the whole wrapper object together with the guide message
 * when the subtitles finish. CreateInstance instantiates the wrapper prefab, and init puts a fresh
 * NPC under it, shows its text panel and hands it the message. The NPC parses that message in its
 * own Start on the next frame. resetGuideMessage swaps in a new guide and restarts the subtitle
 * sequence on the same NPC.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Components.NPC
{
    public class GenericGuideNpcAnimation : MonoBehaviour
    {
        private const string csRes = "GenericGuideNpcAnimation";

        private GameBase.TGuideMessage m_Guide;
        private UnityAction<GameObject, GameBase.TGuideMessage> m_OnCompletion;

        private NpcAnimation m_NpcAnimation;

        private void onSubtitlesCompletion()
        {
            if (m_OnCompletion != null)
            {
                m_OnCompletion(gameObject, m_Guide);
            }
        }

        private void init(GameBase.TGuideMessage guide, UnityAction<GameObject, GameBase.TGuideMessage> onCompletion)
        {
            m_OnCompletion = onCompletion;

            m_Guide = guide;

            m_NpcAnimation = NpcAnimation.CreateNpc();
            m_NpcAnimation.OnSubtitlesCompletionEvent.AddListener(onSubtitlesCompletion);
            m_NpcAnimation.transform.SetParent(transform);
            m_NpcAnimation.TextBack.SetActive(true);
            m_NpcAnimation.Init(m_Guide.message);
        }

        /// <summary>
        /// Keeps m_Guide in step with the text, so the next completion reports the new guide.
        /// </summary>
        public void resetGuideMessage(GameBase.TGuideMessage guide)
        {
            m_Guide = guide;

            m_NpcAnimation.resetAnimation(guide.message);
        }

        public static GameObject CreateInstance(GameBase.TGuideMessage guide, UnityAction<GameObject, GameBase.TGuideMessage> onCompletion)
        {
            GameObject prefab = NpcAnimation.CreateNpcAnimation(csRes);

            GenericGuideNpcAnimation npcAnimation = prefab.GetComponent<GenericGuideNpcAnimation>();
            npcAnimation.init(guide, onCompletion);

            return prefab;
        }
    }
}
