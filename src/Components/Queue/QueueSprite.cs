/*
 * Keeps at most one waiting overlay, created from the QueueSprite prefab in Resources. Pressing
 * its cancel button only notifies the listeners. The overlay stays until ClearInstance destroys it
 * and then unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace Components.Queue
{
    public class QueueSprite : MonoBehaviour
    {
        private const string csResFileName = "QueueSprite";
        private static QueueSprite g_Instance;

        public UnityEngine.UI.Button.ButtonClickedEvent CancelEvents = new UnityEngine.UI.Button.ButtonClickedEvent();

        private void OnDestroy()
        {
            // Clears the static reference only when this is the tracked overlay, so destroying it
            // by other means also frees the slot.
            if (g_Instance == this)
            {
                g_Instance = null;
            }
        }

        public void OnButtonCancelClicked()
        {
            CancelEvents.Invoke();
        }

        public static bool InstanceExist { get { return g_Instance != null; } }

        /// <summary>
        /// Does nothing while an overlay exists, so the action of a second call is never
        /// registered.
        /// </summary>
        public static void CreateInstance(UnityAction action)
        {
            if (g_Instance == null)
            {
                GameObject prefab = Resources.Load<GameObject>(csResFileName);
                GameObject obj = (GameObject)GameObject.Instantiate(prefab);
                g_Instance = obj.GetComponent<QueueSprite>();

                if (action != null)
                {
                    g_Instance.CancelEvents.AddListener(action);
                }
            }
        }

        public static void ClearInstance()
        {
            if (g_Instance != null)
            {
                GameObject.Destroy(g_Instance.gameObject);
                // Set at once because Destroy takes effect later in the frame; InstanceExist turns
                // false immediately.
                g_Instance = null;

                Resources.UnloadUnusedAssets();
            }
        }
    }
}
