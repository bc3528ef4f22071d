/*
 * Decides whether to show a first-time item purchase guide to a user, and runs it. queryPropInfo
 * asks the DressPropComm component on the same object whether the account owns an item. The reply
 * goes to didRecievePropInfo, which either stores the user as an owner and reports hasProp, or
 * calls the prepare action and opens PropPurchaseNpcAnimation. The user's choice in that animation
 * is reported with toBuyProp. Users already answered in this session, or stored as owners, are not
 * guided again.
 */
using System.Collections.Generic;
using UnityEngine;
using GameBase;
using Generic.Store;
using Components.NPC;

namespace Components.GameProp
{
    public class PropGuide : MonoBehaviour
    {
        const string PropGuidePrefabName = "PropGuide";
        private static PropGuide g_Instance;

        private TLoginInfo m_Info;

        private UnityEngine.Events.UnityAction m_GuidPrepareAction;
        private UnityEngine.Events.UnityAction<string, PropGuidResult, object> m_GuidSelectedAction;
		private object m_CallbackData;

        /// <summary>
        /// Trimmed, lowercased user names already answered in this session. Held in memory only.
        /// </summary>
        private Dictionary<string, bool> m_UserQueryMap = new Dictionary<string, bool>();
        
        void Awake()
        {
			if (g_Instance != null)
			{
				Destroy(gameObject);
				return;
			}
			g_Instance = this;
        }
        
        void OnDestroy()
        {
			if (g_Instance == this)
				g_Instance = null;
        }

        /// <summary>
        /// Relies on Awake of the created object having set g_Instance. The new object is then kept
        /// across scene loads.
        /// </summary>
        public static PropGuide instance()
        {
            if (g_Instance == null)
            {
                var assets = Resources.Load(PropGuidePrefabName) as GameObject;
                var go = Instantiate(assets);
				DontDestroyOnLoad(g_Instance.gameObject);
            }

            return g_Instance;
        }

        public bool IsCanGuide(string userName)
        {
            // A null user name throws in isQueryUser.
            return !isQueryUser(userName) && !PropUserList.Instance.isExist(userName);
        }

        /// <summary>
        /// Returns without calling either action when there is no network. Each call replaces the
        /// stored callbacks and login info, so any reply is handled with those from the latest
        /// call.
        /// </summary>
        public void queryPropInfo(TLoginInfo info, object callback, UnityEngine.Events.UnityAction guidPrepareAction, UnityEngine.Events.UnityAction<string, PropGuidResult, object> guidSelectedAction)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;
            
            m_GuidPrepareAction = guidPrepareAction;
            m_GuidSelectedAction = guidSelectedAction;
            m_Info = info;
			this.m_CallbackData = callback;
            TextLog.writeLine(TLogType.ltAssert, "queryPropInfo");

            var comm = GetComponent<DressPropComm>();
            var a3dPropUrlStr = "https://3dprop.games.example/json/invoke";
            var accountUrlStr = "https://api.games.example/sso/json/invoke";
            var gameSign = TOnlineGameInfos.instance().gameSign;
            var clientVersion = TOnlineGameInfos.instance().clientVersion;
            comm.Init(a3dPropUrlStr, accountUrlStr, info.userName, info.password, gameSign, clientVersion);
            comm.queryPropInfo(didRecievePropInfo);
        }

        void didRecievePropInfo(string error, TQueryPropInfoResult result)
        {
            if (!string.IsNullOrEmpty(error))
            {
                // On an error the user is not marked as asked, so IsCanGuide stays true and a
                // later query can retry.
                m_GuidSelectedAction(error, default(PropGuidResult), m_CallbackData);
            }
            else
            {
                // A null result without an error calls neither action.
                if (result != null)
                {
                    setQueryUser(m_Info.userName);
                    if (!result.hasProp)
                    {
                        m_GuidPrepareAction();
                        PropPurchaseNpcAnimation.CreateInstance(result.msg, didSelectedGuid);
                    }
                    else
                    {
                        PropUserList.Instance.AddUser(m_Info.userName);
                        PropGuidResult r;
                        r = default(PropGuidResult);
                        r.hasProp = true;
                        m_GuidSelectedAction(string.Empty, r, m_CallbackData);
                    }
                }
            }
        }
        
        void didSelectedGuid(GameObject sender, bool done)
        {
            // The animation object is destroyed before reporting. done becomes toBuyProp, and
            // hasProp stays false.
            Destroy(sender);

            PropGuidResult r;
            r = default(PropGuidResult);
            r.toBuyProp = done;
            m_GuidSelectedAction(string.Empty, r, m_CallbackData);
        }

        bool isQueryUser(string userName)
        {
            userName = userName.Trim().ToLower();
            return m_UserQueryMap.ContainsKey(userName) && m_UserQueryMap[userName]; 
        }
        
        void setQueryUser(string userName)
        {
            userName = userName.Trim().ToLower();
            m_UserQueryMap[userName] = true;
        }
    }
}
