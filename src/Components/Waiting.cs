/*
 * Keeps at most one busy overlay, loaded from the Waiting prefab, in a static slot. CreateInstance
 * reuses the overlay or instantiates it, then sets the message, showing the text background only
 * when the message is non-empty. ClearInstance destroys the overlay and empties the slot.
 */
using GameBase;

using System;
using UnityEngine;
using UnityEngine.UI;

namespace Components
{
    public class Waiting : MonoBehaviour
    {
        private const string csResFileName = "Waiting";

        public Text TextMessage;
        public Image TextBack;

        static private Waiting g_Instance;

        void OnDestroy()
        {
            // Clears the slot when the overlay is destroyed some other way, so the next
            // CreateInstance builds a new one.
            if (g_Instance == this)
            {
                g_Instance = null;
            }
        }

        static public void CreateInstance(string text)
        {
            if (g_Instance == null)
            {
                GameObject obj = UnityEngine.Resources.Load<GameObject>(csResFileName);
                GameObject go = (GameObject)(GameObject.Instantiate(obj));
                g_Instance = go.GetComponent<Waiting>();
            }
            g_Instance.TextMessage.text = !string.IsNullOrEmpty(text) ? text : String.Empty;
            g_Instance.TextBack.gameObject.SetActive(!string.IsNullOrEmpty(text));

            TextLog.writeLine(TLogType.ltLog, "Waiting.CreateInstance");
        }

        static public void ClearInstance()
        {
            if (g_Instance != null)
            {
                GameObject.Destroy(g_Instance.gameObject);
                g_Instance = null;
                Resources.UnloadUnusedAssets();
            }
            TextLog.writeLine(TLogType.ltLog, "Waiting.ClearInstance");
        }
    }
}
