/*
 * Talks to the prop ("wuxing") web service. Each request first signs the user in through
 * VerifyUser (SSO), then posts a generic JSON call {"id","method","params"} to the service with the
 * token, and hands the parsed result to the caller's action. Every call carries the lowercased user
 * name, the game sign and the client version; buy, equip and renew add the prop id. Only the latest
 * request of each kind answers: an older one still running is dropped. The prop list is kept after
 * the first success and is answered from memory unless a refresh is asked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using GameBase;

namespace Generic.Store
{
    /// <summary>
    /// Being a MonoBehaviour lets requests run as coroutines; deactivating or destroying its
    /// GameObject stops those in flight, and their callbacks never fire.
    /// </summary>
    public class DressPropComm : MonoBehaviour
    {
        /// <summary>
        /// Connection settings. Because this is a struct, each request gets its own copy when it
        /// starts, so a later Init does not alter a request that is already running.
        /// </summary>
        private struct TPostData
        {
            public string url;
            public string ssoUrl;
            public string userName;
            public string password;
            public string gameSign;
            public string clientVersion;
        }

        // 道具列表（出售的和玩家拥有的）
        private const string csGetProps = "get-props";
        // 玩家的悟性和金币
        private const string csGetPlayerMoney = "get-player-money";
        // 购买道具
        private const string csBuyProp = "buy-prop";
        // 装备道具
        private const string csEquipProp = "equip-prop";
        // 道具续费
        private const string csRenewalsProp = "renewals-prop";
        // 玩家是否拥有道具
        private const string csQueryPropInfo = "query-prop-info";

        private TPostData m_PostData;
        /// <summary>
        /// Cached prop list; null means it has not been fetched yet or Init dropped it after an
        /// account or server change.
        /// </summary>
        private List<TBaseProp> m_Props = null;

        /// <summary>
        /// Static, so ids are unique across all instances; it only counts up.
        /// </summary>
        private static int g_SectionId = 0;
        /// <summary>
        /// Maps a method name to the id of its newest request.
        /// </summary>
        private Dictionary<string, int> m_SectionMap = new Dictionary<string, int>();

        /// <summary>
        /// Issues a fresh id and marks it as the newest for key. If two get-props calls take ids 3
        /// then 4, only 4 stays current and the first call's answer is discarded.
        /// </summary>
        private int createSection(string key)
        {
            m_SectionMap[key] = g_SectionId++;
            return m_SectionMap[key];
        }

        private int getSectionId(string key)
        {
            if (m_SectionMap.ContainsKey(key))
                return m_SectionMap[key];
            // -1 matches no issued id, since ids start at zero.
            return -1;
        }

        public void Init(string url, string ssoUrl, string userName, string password, string gameSign, string clientVersion)
        {
            // Correction runs before the comparison, so the cache check uses the same name that
            // gets stored.
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            // 换了账号或服务器，缓存的道具列表作废
            if (m_PostData.url != url || m_PostData.userName != userName)
                m_Props = null;

            m_PostData.url = url;
            m_PostData.ssoUrl = ssoUrl;
            m_PostData.userName = userName;
            m_PostData.password = password;
            m_PostData.gameSign = gameSign;
            m_PostData.clientVersion = clientVersion;
        }

        /// <summary>
        /// Builds the positional params: user name, game sign, client version, then extras, so
        /// BuyProp("p1") sends four items ending in "p1".
        /// </summary>
        private object[] getParams(params object[] extras)
        {
            List<object> items = new List<object>();
            items.Add(m_PostData.userName);
            items.Add(m_PostData.gameSign);
            items.Add(m_PostData.clientVersion);
            items.AddRange(extras);
            return items.ToArray();
        }

        /// <summary>
        /// Result stays null on any failure and errorString carries the reason. The currency check
        /// runs twice: once before posting and once before the callback.
        /// </summary>
        private IEnumerator doRequest<T>(int sectionID, string method, object[] parameters, TPostData postData, UnityAction<string, T> onResult) where T : class
        {
            string errorString = string.Empty;
            T result = null;

            yield return StartCoroutine(VerifyUser.Instance.Authenticate(postData.ssoUrl, postData.userName, postData.password));
            // A request overtaken during sign-in skips the post and logs the SSO error, but its
            // callback is suppressed below.
            if (VerifyUser.Instance.IsAuthenticate(postData.userName, postData.password) && sectionID == getSectionId(method))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(postData.url, VerifyUser.Instance.GetToken(postData.userName));
                TextLog.writeLine(TLogType.ltAssert, postData.url);
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, method, parameters, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult;
                    // The parser writes a server-side error into errorString.
                    result = GenericResult<T, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
                }
                else
                {
                    errorString = www.error;
                }
                // Released on both the success path and the transport-error path.
                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            // A newer call of the same method started during the post drops this answer; a null
            // onResult is allowed.
            if (sectionID == getSectionId(method) && onResult != null)
                onResult(errorString, result);
        }

        private void request<T>(string method, object[] parameters, UnityAction<string, T> onResult) where T : class
        {
            // Keyed by method, so an equip does not drop a pending buy, but a second buy drops the
            // first.
            int sectionID = createSection(method);
            // m_PostData is copied here, freezing the settings for this request.
            StartCoroutine(doRequest<T>(sectionID, method, parameters, m_PostData, onResult));
        }

        /// <summary>
        /// 道具列表
        /// </summary>
        public void GetProps(bool isRefresh, UnityAction<bool, string, List<TBaseProp>> onResult)
        {
            // 如果不是刷新&&已经有道具列表
            if (!isRefresh && m_Props != null)
            {
                // A cache hit answers at once, without a request.
                if (onResult != null)
                    onResult(true, string.Empty, m_Props);
                return;
            }

            request<List<TBaseProp>>(csGetProps, getParams(), delegate(string error, List<TBaseProp> props)
            {
                // Only a successful non-null list replaces the cache. On failure an older cache is
                // kept, while onResult still gets the failed props with isValid false.
                bool isValid = string.IsNullOrEmpty(error) && props != null;
                if (isValid)
                    m_Props = props;
                if (onResult != null)
                    onResult(isValid, error, props);
            });
        }

        /// <summary>
        /// 玩家的悟性和金币
        /// </summary>
        public void getPlayerMoney(UnityAction<string, TQueryPlayerMoneyResult> onResult)
        {
            request<TQueryPlayerMoneyResult>(csGetPlayerMoney, getParams(), onResult);
        }

        /// <summary>
        /// 购买道具
        /// </summary>
        public void BuyProp(string id, UnityAction<string, TOperationResult> onResult)
        {
            // The prop id becomes the fourth param after the three common ones.
            request<TOperationResult>(csBuyProp, getParams(id), onResult);
        }

        /// <summary>
        /// 装备道具
        /// </summary>
        public void EquipProp(string id, UnityAction<string, TOperationResult> onResult)
        {
            // This call has its own method key, so it never cancels a pending buy or renewal.
            request<TOperationResult>(csEquipProp, getParams(id), onResult);
        }

        /// <summary>
        /// 道具续费
        /// </summary>
        public void RenewalsProp(string id, UnityAction<string, TOperationResult> onResult)
        {
            request<TOperationResult>(csRenewalsProp, getParams(id), onResult);
        }

        /// <summary>
        /// 玩家是否拥有道具
        /// </summary>
        public void queryPropInfo(UnityAction<string, TQueryPropInfoResult> onResult)
        {
            request<TQueryPropInfoResult>(csQueryPropInfo, getParams(), onResult);
        }
    }
}
