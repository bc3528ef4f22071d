/*
 * Shows the NPC with its own subtitle panel hidden while a ConfirmationBox presents the same
 * message. It passes the box's done flag back together with the wrapper object. The NPC still gets
 * the message through Init, but nothing listens for its subtitle completion, so only the box's
 * callback ends the flow.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Components;

namespace Components.NPC
{
    public class PropPurchaseNpcAnimation : MonoBehaviour
    {
        private const string csRes = "PropPurchaseNpcAnimation";

        private UnityAction<GameObject, bool> m_OnCompletion;

        private NpcAnimation m_NpcAnimation;

        /// <summary>
        /// The callback object is ignored; ShowMessage is given null.
        /// </summary>
        private void onMessageBoxCompletion(bool done, object callback)
        {
            if (m_OnCompletion != null)
            {
                m_OnCompletion(gameObject, done);
            }
        }

        private void init(string message, UnityAction<GameObject, bool> onCompletion)
        {
            m_OnCompletion = onCompletion;

            m_NpcAnimation = NpcAnimation.CreateNpc();
            m_NpcAnimation.transform.SetParent(transform);
            m_NpcAnimation.TextBack.SetActive(false);
            m_NpcAnimation.Init(message);

            ConfirmationBox.ShowMessage(message, onMessageBoxCompletion, null);
        }

        public static GameObject CreateInstance(string message, UnityAction<GameObject, bool> onCompletion)
        {
            GameObject prefab = NpcAnimation.CreateNpcAnimation(csRes);

            PropPurchaseNpcAnimation npcAnimation = prefab.GetComponent<PropPurchaseNpcAnimation>();
            npcAnimation.init(message, onCompletion);

            return prefab;
        }
    }
}
