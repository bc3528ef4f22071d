/*
 * Shows the NPC with its subtitle panel hidden and places an instance of ReviewBoxPrefab under the
 * NPC's MessageBoxParent, giving it the NPC's camera, the message and the review delegate. InstanceReviewPrefab returns
 * the wrapper, and no completion is reported from here.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Components.NPC
{
    public class ReviewNpcAnimation : MonoBehaviour
    {
        private const string csRes = "ReviewNpcAnimation";

        public GameObject ReviewBoxPrefab;

        private NpcAnimation m_NpcAnimation;

        private void init(string message, IReviewDelegate reviewDelegate)
        {
            m_NpcAnimation = NpcAnimation.CreateNpc();
            m_NpcAnimation.transform.SetParent(transform);
            m_NpcAnimation.TextBack.SetActive(false);
            m_NpcAnimation.Init(message);

            // The box is spawned at the parent's pose, then reparented and reset to local origin
            // and unit scale, so it sits exactly on the anchor whatever the parent's scale.
            GameObject obj = (GameObject)Instantiate(ReviewBoxPrefab, m_NpcAnimation.MessageBoxParent.transform.position, m_NpcAnimation.MessageBoxParent.transform.rotation);
            obj.transform.SetParent(m_NpcAnimation.MessageBoxParent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            ReviewBox reviewBox = obj.GetComponent<ReviewBox>();
            reviewBox.SetCamera(m_NpcAnimation.m_Camera);
            reviewBox.SetMessage(message);
            reviewBox.SetDelegate(reviewDelegate);
        }

        public static GameObject InstanceReviewPrefab(IReviewDelegate reviewDelegate, string message)
        {
            GameObject prefab = NpcAnimation.CreateNpcAnimation(csRes);

            ReviewNpcAnimation npcAnimation = prefab.GetComponent<ReviewNpcAnimation>();
            npcAnimation.init(message, reviewDelegate);

            return prefab;
        }
    }
}
