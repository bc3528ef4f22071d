/*
 * Keeps at most one cancellable overlay, loaded from a Resources prefab. CreateInstance spawns it
 * only when none exists and attaches the given callback to CancelEvents. ClearInstance destroys it
 * and unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Components.Consign
{
    public class Consign : MonoBehaviour
    {
        const string csResFileName = "Consign";

        public Button.ButtonClickedEvent CancelEvents = new Button.ButtonClickedEvent();

        static Consign g_Instance;
        //----------------------------------

        void OnDestroy()
        {
            // Clears the static reference only for the registered instance, so destroying a stray
            // copy leaves it intact.
            if (g_Instance == this)
                g_Instance = null;
        }

        //按钮隐私释放
        public void OnButtonCancelClicked()
        {
            CancelEvents.Invoke();
        }

        public static bool InstanceExist
        {
            get { return g_Instance != null; }
        }


        static public void CreateInstance(UnityAction action)
        {
            // While an overlay exists the call does nothing, and a new callback is dropped too;
            // e.g. a second call with another action keeps only the first.
            if (g_Instance == null)
            {
                GameObject resObj = Resources.Load<GameObject>(csResFileName);
                GameObject obj = (GameObject)Instantiate(resObj);
                g_Instance = obj.GetComponent<Consign>();

                //添加按钮事件
                if (action != null)
                {
                    g_Instance.CancelEvents.AddListener(action);
                }
            }
        }

        static public void ClearInstance()
        {
            if (g_Instance != null)
            {
                Destroy(g_Instance.gameObject);
                g_Instance = null;

                //卸载所有没有使用的组件
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
