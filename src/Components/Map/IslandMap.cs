/*
 * Drives one island entry on the map. It shows the name, multiple and limit text, toggles the
 * arrow and the last-joined marker, and plays a timed unlock effect and the Enter animation. Each
 * timed action runs as a coroutine that takes a section id from m_TransactionId when it starts.
 * When the delay ends, the coroutine acts only if that id still matches the current id for its
 * section, so the follow-up runs only for the call whose id is current. Awake hides the arrow and
 * makes sure the collider object has a BoxCollider before any input can reach it.
 */
using UnityEngine;

namespace Components.Map {
    public class IslandMap : MonoBehaviour {

        const string csEnterState = "Enter";
        const string csUnlock = "Unlock";

        public GameObject ColliderObject;
        public Animator MapAnimator;
        public TextMesh TextName;
        public TextMesh TextMultiple;
        public TextMesh TextLimit;
        public GameObject Arrow;
        public GameObject EffectPrefab;
        public Transform EffectParent;
        public GameObject LastJoinedObject;
        bool m_IsCurrentJoinedScenes;

        /// <summary>
        /// Holds one current id per section name (csEnterState and csUnlock); the coroutines
        /// compare their captured id against it.
        /// </summary>
        GameBase.TransactionId m_TransactionId = new GameBase.TransactionId();

        private void Awake() {
            Arrow.SetActive(false);

            // A BoxCollider is added only when ColliderObject has none, so a collider already set
            // up in the prefab is kept.
            BoxCollider collider = ColliderObject.GetComponent<BoxCollider>();
            if (collider == null)
                collider = ColliderObject.AddComponent<BoxCollider>();
        }


        /// <summary>
        /// Keeps the RGB of the colour property and replaces only its alpha: for example, (1, 0.5,
        /// 0, 1) with alpha 0.3 becomes (1, 0.5, 0, 0.3).
        /// </summary>
        void updateMaterialAlpha(string propertyName, Material mat, float alpha) {
            Color c = mat.GetColor(propertyName);
            c.a = alpha;
            mat.SetColor(propertyName, c);
        }

        System.Collections.IEnumerator onPlayUnlockEffect(float delaySec, GameObject effectObject, int transactionId) {
            yield return new WaitForSeconds(delaySec);
            // The effect instance is destroyed whatever the id is; only showing the arrow depends
            // on this call still being current.
            Destroy(effectObject);
            if (transactionId == m_TransactionId.GetSectionId(csUnlock)) {
                Arrow.SetActive(true);
            }
        }

        System.Collections.IEnumerator onPlayEnterAnimation(float delaySec, UnityEngine.Events.UnityAction<IslandMap> action, int transactionId) {
            yield return new WaitForSeconds(delaySec);
            if (transactionId == m_TransactionId.GetSectionId(csEnterState)) {
                // The Enter flag is cleared only after the clip has had time to play, and only
                // then is the optional callback given this map.
                MapAnimator.SetBool(csEnterState, false);
                if (action != null) {
                    action(this);
                }
            }
        }

        public bool IsCurrentJoinedScenes {
            get {
                return m_IsCurrentJoinedScenes;
            }
            set {
                // LastJoinedObject is touched only when the value actually changes.
                if (m_IsCurrentJoinedScenes != value) {
                    m_IsCurrentJoinedScenes = value;
                    LastJoinedObject.SetActive(m_IsCurrentJoinedScenes);
                }
            }
        }

        public void Unlock(float unlockEffectSec) {

            // Without a prefab or a parent, no effect and no coroutine are started, so the arrow
            // is not shown by this call.
            if (EffectPrefab == null || EffectParent == null) {
                return;
            }

            GameObject deployEffectInstance = Instantiate(EffectPrefab, EffectParent.position, Quaternion.identity) as GameObject;
            // The effect is spawned at the parent's world position and then attached to it, so it
            // follows EffectParent afterwards.
            deployEffectInstance.transform.parent = EffectParent;
            StartCoroutine(onPlayUnlockEffect(unlockEffectSec, deployEffectInstance, m_TransactionId.CreateSectionId(csUnlock)));
        }

        public void SetIsArrowVisible(bool isVisible) {
            if (isVisible != Arrow.activeSelf) {
                Arrow.SetActive(isVisible);
            }
        }

        public void SetInfo(TMapInfo info) {
            TextName.text = info.name;
            // The multiple and limit are passed through FormatMoney before being placed into the
            // message templates.
            TextMultiple.text = string.Format(GameBase.GameMsgBase.csMapMultiple, GameBase.GameMsgBase.FormatMoney(info.multiple));
            TextLimit.text = string.Format(GameBase.GameMsgBase.csMapLimit, GameBase.GameMsgBase.FormatMoney(info.limit));
        }

        public void PlayEnterAnimation(UnityEngine.Events.UnityAction<IslandMap> action) {
            MapAnimator.SetBool(csEnterState, true);

            // The wait is 2 seconds when no clip named Enter (compared ignoring case) is found in
            // layer 0's current clip states. If a 1.5-second Enter clip is found, the coroutine
            // waits 1.5 seconds instead.
            float sec = 2f;
            AnimationInfo[] rets = MapAnimator.GetCurrentAnimationClipState(0);

            foreach (AnimationInfo ret in rets) {
                if (ret.clip != null && GameBase.SysImport.strIsEqualIgnoreCase(ret.clip.name, csEnterState)) {
                    sec = ret.clip.length;
                    break;
                }
            }

            StartCoroutine(onPlayEnterAnimation(sec, action, m_TransactionId.CreateSectionId(csEnterState)));
        }
    }
}
