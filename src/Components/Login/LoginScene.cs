/*
 * Runs the login form as a single instance loaded from the "Login" prefab. The login button checks
 * that the username and then the password are not empty; the first empty field sets the result
 * text and stops the login. When both are filled, LoginEvents receives the scene, the username and
 * the password. Cancel and register only raise their events, and selecting either input clears the
 * result message.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;


namespace Components.Login
{
    [Serializable]
    public class TLoginGenericEvents : UnityEvent<LoginScene>
    {

    }

    [Serializable]
    public class TLoginEvents : UnityEvent<LoginScene, string, string>
    {

    }

    /// <summary>
    /// Created through CreateInstance and released through ClearInstance; OnDestroy clears the
    /// static reference only when it points to this object.
    /// </summary>
    public class LoginScene : MonoBehaviour
    {
        private const string csEmptyUserName = "用户名不能为空，请重新输入";

        private const string csEmptyPassword = "密码不能为空，请重新输入";

        public TInputItem InputUserName;

        public TInputItem InputPassword;

        public Text TextResult;

        public TLoginEvents LoginEvents = new TLoginEvents();

        public TLoginGenericEvents CancelEvents = new TLoginGenericEvents();

        public TLoginGenericEvents RegisterEvents = new TLoginGenericEvents();

        private static LoginScene g_Instance = null;
        private static string csLoginPrefab = "Login";

        private void Awake()
        {
            InputUserName.Init(OnInputFieldSelectedEvent);
            InputPassword.Init(OnInputFieldSelectedEvent);
        }

        private void OnDestroy()
        {
            if (g_Instance == this)
            {
                g_Instance = null;
            }
        }

        /// <summary>
        /// Sets the text through TInputItem, so the given values are trimmed.
        /// </summary>
        public void SetLoginInfo(string userName, string password)
        {
            InputUserName.Text = userName;
            InputPassword.Text = password;
        }

        public void SetResultInfo(string text)
        {
            TextResult.text = text;
        }

        public void OnCancelClicked()
        {
            CancelEvents.Invoke(this);
        }

        public void OnRegisterClicked()
        {
            RegisterEvents.Invoke(this);
        }

        /// <summary>
        /// Nothing is raised when validation fails; the failure message in TextResult is the only
        /// feedback.
        /// </summary>
        public void OnLoginClicked()
        {
            if (!VerifyInputData())
            {
                return;
            }
            LoginEvents.Invoke(this, InputUserName.Text, InputPassword.Text);
        }

        private bool VerifyInputData()
        {
            if (!InputUserName.IsValid)
            {
                SetResultInfo(csEmptyUserName);
                return false;
            }

            if (!InputPassword.IsValid)
            {
                SetResultInfo(csEmptyPassword);
                return false;
            }
            return true;
        }

        public void OnInputFieldSelectedEvent(BaseEventData eventData)
        {
            SetResultInfo(String.Empty);
        }

        /// <summary>
        /// Detaches every listener from the three events, including those added in the Inspector.
        /// </summary>
        public void RemoveAllListeners()
        {
            LoginEvents.RemoveAllListeners();
            CancelEvents.RemoveAllListeners();
            RegisterEvents.RemoveAllListeners();
        }

        /// <summary>
        /// Returns the existing instance when there is one; otherwise it loads and instantiates the
        /// prefab.
        /// </summary>
        public static LoginScene CreateInstance()
        {
            if (g_Instance == null)
            {
                GameObject loginObject = Resources.Load<GameObject>(csLoginPrefab);
                GameObject obj = (GameObject)GameObject.Instantiate(loginObject);
                g_Instance = obj.GetComponent<LoginScene>();
            }
            return g_Instance;
        }

        public static LoginScene Instance
        {
            get
            {
                return g_Instance;
            }
        }

        /// <summary>
        /// Does nothing when no instance exists; otherwise it destroys the instance and unloads
        /// assets no longer used.
        /// </summary>
        public static void ClearInstance()
        {
            if (g_Instance != null)
            {
                GameObject.Destroy(g_Instance.gameObject);
                g_Instance = null;
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
