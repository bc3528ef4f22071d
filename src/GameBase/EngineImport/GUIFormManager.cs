/*
 * Keeps one persistent GameObject that holds the form list and the current scale of the screen
 * against the 1280×720 design size. A form is resized once when it registers and again whenever
 * Update notices a change in screen size. The scale is recomputed lazily by comparing the cached
 * screen size.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameBase.EngineImport
{
    /*
     * 窗口管理器：记录当前屏幕相对设计分辨率的缩放比例，
     * 管理所有已注册的窗口，屏幕尺寸变化时通知各窗口Resize。
     * */
    public class GUIFormManager : MonoBehaviour
    {
        // 界面的设计分辨率(与UI画布的参考分辨率一致)
        public const float csDesignWidth = 1280f;
        public const float csDesignHeight = 720f;

        private static GUIFormManager g_Instance = null;

        private List<IGUIForm> m_Forms = new List<IGUIForm>();

        private int m_ScreenWidth = 0;
        private int m_ScreenHeight = 0;

        private Vector2 m_ScreenScales = Vector2.one;

        public static void Create()
        {
            if (g_Instance == null)
            {
                GameObject obj = new GameObject("GUIFormManager");
                GameObject.DontDestroyOnLoad(obj);
                g_Instance = obj.AddComponent<GUIFormManager>();
            }
        }

        /// <summary>
        /// Reading Instance creates the manager on first use, so static callers never get null.
        /// </summary>
        public static GUIFormManager Instance
        {
            get
            {
                Create();
                return g_Instance;
            }
        }

        // 注册窗口，并按当前比例立即布局一次
        public static void RegisterForm(IGUIForm form)
        {
            if (form != null && !Instance.m_Forms.Contains(form))
            {
                Instance.m_Forms.Add(form);
                form.Resize(Instance.ScreenScales);
            }
        }

        public static void UnregisterForm(IGUIForm form)
        {
            if (g_Instance != null)
            {
                // Uses g_Instance rather than Instance, so unregistering during shutdown does not
                // create a new manager.
                g_Instance.m_Forms.Remove(form);
            }
        }

        // 当前屏幕与设计分辨率的比例(x:宽度比,y:高度比)
        public Vector2 ScreenScales
        {
            get
            {
                updateScreenScales();
                return m_ScreenScales;
            }
        }

        /// <summary>
        /// Returns true only when the screen size differs from the cached one; for example,
        /// 1920×1080 gives scales (1.5, 1.5) and 1024×768 gives (0.8, about 1.067).
        /// </summary>
        private bool updateScreenScales()
        {
            if (m_ScreenWidth == Screen.width && m_ScreenHeight == Screen.height)
            {
                return false;
            }

            m_ScreenWidth = Screen.width;
            m_ScreenHeight = Screen.height;
            m_ScreenScales.x = m_ScreenWidth / csDesignWidth;
            m_ScreenScales.y = m_ScreenHeight / csDesignHeight;
            return true;
        }

        void Update()
        {
            // 屏幕尺寸变化时，通知所有窗口重新布局
            if (updateScreenScales())
            {
                // A copy is iterated, so a form may register or unregister itself inside Resize.
                IGUIForm[] forms = m_Forms.ToArray();
                foreach (IGUIForm form in forms)
                {
                    form.Resize(m_ScreenScales);
                }
            }
        }

        void OnDestroy()
        {
            // Only the live instance clears the static reference, so destroying a stray duplicate
            // leaves it intact.
            if (g_Instance == this)
            {
                g_Instance = null;
            }
        }
    }
}
