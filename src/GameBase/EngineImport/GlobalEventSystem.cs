/*
 * Keeps one persistent EventSystem holder across scenes and creates it from a Resources prefab on
 * first access.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameBase.EngineImport
{
    public class GlobalEventSystem : MonoBehaviour
    {
        public EventSystem EventSys;

        const string csRes = "GlobalEventSystem";
        // singleton instance
        static GlobalEventSystem g_EventSystem = null;

        public static GlobalEventSystem Instance
        {
            get
            {
                if (g_EventSystem == null)
                {
                    Object lprefab = Resources.Load<GameObject>(csRes);
                    // Instantiate runs the new object's Awake, which stores it in g_EventSystem
                    // before the getter returns.
                    Object.Instantiate(lprefab);
                }

                return g_EventSystem;
            }
        }

        void Awake()
        {
            if (g_EventSystem == null)
            {
                g_EventSystem = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // A second copy destroys itself, so the first one stays in place.
                Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            if (g_EventSystem == this)
            {
                g_EventSystem = null;
            }
        }

        public void SetSelectedGameObject(GameObject obj)
        {
            EventSys.SetSelectedGameObject(obj);
        }
    }
}
