/*
 * Keeps one single-sign-on session per lower-cased user name and runs the login handshake as Unity
 * coroutines. Authenticate waits while another run for the same user is in progress. Unless the
 * cached session is still fresh, it then calls doLoginStart. doLoginStart first re-validates any
 * cached token; if that fails, it requests an encryption value and a cookie token and passes them
 * to doLogin for the hashed-password login. Results go into the user's TVerifyUserData through
 * resetUserToken, which drops the write unless the run's section id is still the latest
 * login-start id. The component lives as one persistent instance, created from a Resources prefab
 * on first use.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GameBase
{
    public class VerifyUser : MonoBehaviour
    {
        /// <summary>
        /// Request id of the step that fetches the encryption value. It is also the SectionMap key
        /// whose latest id marks the current login run.
        /// </summary>
        private const string csLoginStart = "login-start";
        /// <summary>
        /// Request id used to check whether a cached token still belongs to the user.
        /// </summary>
        private const string csVerifyToken = "valid-user";
        private const string csLogin = "login";

        /// <summary>
        /// Response header from which getToken cuts the session token.
        /// </summary>
        public const string csCookieKey = "SET-COOKIE";

        /// <summary>
        /// Cookie name that getToken searches for, ignoring case. The token is the text after the
        /// following '=' up to the next ';' or the end of the string.
        /// </summary>
        private const string csTokenKey = "nornerio-token";
        private const string csTokenValueSeparator = "=";
        private const string csTokenPairSeparator = ";";

        /// <summary>
        /// Upper bound, in seconds of requested waits, that Authenticate spends waiting for a
        /// concurrent run on the same user before going ahead anyway.
        /// </summary>
        private const float csMaxVerifySec = 20;

        /// <summary>
        /// TransactionId
        /// </summary>
        /// <returns></returns>
        private static int g_SectionId = 0;
        /// <summary>
        /// Returns the current counter and then increments it, so ids run 0, 1, 2 and so on. The
        /// counter is static, so the sequence is shared by every instance.
        /// </summary>
        private static int SectionID
        {
            get
            {
                return g_SectionId++;
            }
        }
        /// <summary>
        /// TransactionId的pool
        /// </summary>
        private Dictionary<string, int> SectionMap = new Dictionary<string, int>();
        /// <summary>
        /// 各User的TVerifyUserData集合
        /// </summary>
        private Dictionary<string, TVerifyUserData> userTokens = new Dictionary<string, TVerifyUserData>();
        /// <summary>
        /// 驗證使用者
        /// </summary>
        /// <param name="ssoUrl"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IEnumerator Authenticate(string ssoUrl, string userName, string password)
        {
            //统一成小写Account/passwd
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);

            // Entries are created here on first use and are not removed anywhere in this class, so
            // later lookups by this name find an entry.
            if (!userTokens.ContainsKey(userName))
            {
                userTokens[userName] = new TVerifyUserData();
            }

            TextLog.writeLine(TLogType.ltAssert, "Authenticate: start." );

            //预留timeout机制
            for (float deltaSec = 0f, interval = 0.01f; userTokens[userName].IsWorking  && deltaSec < csMaxVerifySec; deltaSec += interval)
            {
                // Polls every 0.01 s while another Authenticate for the same user has IsWorking
                // set. deltaSec sums the requested intervals rather than real time, so the loop
                // gives up after about 2000 polls, which is 20 s of requested waits.
                yield return new WaitForSeconds(interval);
            }

            //inside a login session
            if (!userTokens[userName].CheckLogon(userName, password))
            {
                // Reached when there is no logon for this name and password, or when the last
                // successful login is more than csEffectiveTime (120 s) old.
                TextLog.writeLine(TLogType.ltAssert, "LoginStart");

                // Set for the whole chain so that other callers for this user wait in the polling
                // loop above. It is cleared once the nested coroutines finish.
                userTokens[userName].IsWorking = true;
                // Each run takes a new id under the single key csLoginStart, replacing the
                // previous one. The key is not per user, so a run started later for any user makes
                // older runs stale, and resetUserToken ignores their results.
                int sectionID = CreateSection(csLoginStart);
                // Yielding StartCoroutine resumes this coroutine only after doLoginStart, and any
                // doLogin it starts, have finished.
                yield return StartCoroutine(doLoginStart(ssoUrl, sectionID, userName, password));
                userTokens[userName].IsWorking = false;
            }

            yield return null;
        }
        /// <summary>
        /// 用來檢查某使用者是否已經登入認證
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool IsAuthenticate(string userName, string password)
        {
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            // Uses the same freshness rule as Authenticate, but without any network call. Returns
            // false for users never seen.
            return userTokens.ContainsKey(userName) && userTokens[userName].CheckLogon(userName, password);
        }
        /// <summary>
        /// 取得Token
        /// </summary>
        /// <param name="userName"></param>
        public string GetToken(string userName)
        {
            // Lower-cases the name to match the keys stored by Authenticate.
            userName = string.IsNullOrEmpty(userName) ? userName : userName.ToLower();
            // Returns an empty string for unknown users. Otherwise it returns the stored token
            // regardless of IsLogon or the token's age.
            return !userTokens.ContainsKey(userName) ? string.Empty : userTokens[userName].Token;
        }

        public static VerifyUser Instance
        {
            get
            {
                // Creates the persistent instance lazily from the prefab named VerifyUser in a
                // Resources folder. The prefab must carry this component.
                if (g_VerifyUser == null)
                {
                    GameObject VerifyPrefab = Resources.Load("VerifyUser") as GameObject;
                    GameObject goVerifyUser = Instantiate(VerifyPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    DontDestroyOnLoad(goVerifyUser);
                    g_VerifyUser = goVerifyUser.GetComponent<VerifyUser>();
                }
                return g_VerifyUser;
            }
        }
        private static VerifyUser g_VerifyUser;
        void Awake()
        {
            // Any second copy destroys itself, so only the first instance keeps the session
            // dictionaries.
            if (g_VerifyUser != this && g_VerifyUser != null)
            {
                Destroy(gameObject);
                return;
            }
            if (g_VerifyUser == null)
            {
                g_VerifyUser = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// 由Cookie字串取得Token
        /// </summary>
        /// <param name="cookieString"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static bool getToken(string cookieString, out string token)
        {
            // A null or empty cookie, a missing key, or no '=' after the key returns false with an
            // empty token.
            token = string.Empty;
            if (!string.IsNullOrEmpty(cookieString))
            {
                // The match is a plain substring search, so the key is also found inside a longer
                // cookie name.
                int tokenKeyIndex = cookieString.IndexOf(csTokenKey, StringComparison.OrdinalIgnoreCase);
                if (tokenKeyIndex >= 0)
                {
                    int tokenValueSeparatorIndex = cookieString.IndexOf(csTokenValueSeparator, tokenKeyIndex + csTokenKey.Length);
                    if (tokenValueSeparatorIndex >= 0)
                    {
                        int tokenPairSeparatorIndex = cookieString.IndexOf(csTokenPairSeparator, tokenValueSeparatorIndex + csTokenPairSeparator.Length);
                        if (tokenPairSeparatorIndex < 0)
                        {
                            // With no ';' after the value, the token runs to the end of the
                            // string.
                            tokenPairSeparatorIndex = cookieString.Length;
                        }
                        if (tokenPairSeparatorIndex >= 0)
                        {
                            // Example: for "a=1; " + csTokenKey + "=abc; path=/", the search finds
                            // the key, then the '=' after it, then the next ';', and cuts out
                            // "abc".
                            token = cookieString.Substring(tokenValueSeparatorIndex + 1, tokenPairSeparatorIndex - tokenValueSeparatorIndex - 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 格式化登入POST DATA
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="encryption"></param>
        /// <returns></returns>
        private static string formatLoginPostData(string userName, string password, string encryption)
        {
            StringBuilder sb = new StringBuilder();
            // The login proof is MD5 of the lower-cased string userName + MD5(password) +
            // encryption, with both digests as 32-character hex. The plain password is not placed
            // in the request.
            string mFirstMd5 = MD5.getMD5StdHex32Str(password);
            sb.Append(userName);
            sb.Append(mFirstMd5);
            sb.Append(encryption);
            string passwd = MD5.getMD5StdHex32Str(sb.ToString().ToLower());
            object[] objectParams = { userName, passwd };
            // Passed to GenericRequest.ToJson with csLogin as both of its first two arguments and
            // [userName, proof] as parameters.
            return GenericRequest.ToJson(csLogin, csLogin, objectParams);
        }
        /// <summary>
        /// 依傳入的key建立TransactionId
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private int CreateSection(string key)
        {
            // Overwrites any earlier id for the key, so only the newest run is recognised.
            SectionMap[key] = SectionID;

            return SectionMap[key];
        }
        /// <summary>
        /// 取得TransactionId
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private int GetSectionId(string key)
        {
            if (SectionMap.ContainsKey(key))
            {
                return SectionMap[key];
            }
            // Returns -1 when no run has been created for the key. Ids from SectionID start at 0.
            return -1;
        }
        /// <summary>
        /// 重設會員Token資訊
        /// </summary>
        /// <param name="sectionID"></param>
        /// <param name="isValidToken"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="token"></param>
        /// <param name="encryption"></param>
        private void resetUserToken(int sectionID, bool isValidToken, string userName, string password, string token, string encryption)
        {
            // Writes from superseded runs are dropped, so a slow reply to an older login cannot
            // overwrite the state set by a newer one.
            if (sectionID == GetSectionId(csLoginStart))
            {
                // Clear runs first so that fields from the previous session, such as ReceivedTime,
                // do not survive a failed login.
                userTokens[userName].Clear();
                userTokens[userName].LoginInfo.userName = userName;
                userTokens[userName].LoginInfo.password = password;
                userTokens[userName].IsLogon = isValidToken;
                userTokens[userName].Token = token;
                userTokens[userName].Encryption = encryption;
                if (isValidToken)
                {
                    // ReceivedTime is set only on success. CheckLogon measures its 120-second
                    // freshness window from this value.
                    userTokens[userName].ReceivedTime = System.DateTime.Now.Ticks;
                }
            }
        }
        /// <summary>
        /// 開始作登入
        /// </summary>
        /// <param name="ssoUrl"></param>
        /// <param name="sectionID"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private IEnumerator doLoginStart(string ssoUrl, int sectionID, string userName, string password)
        {
            string errorString = string.Empty;
            bool isValidToken = false;
            bool isContinue = true;
            // A cached token is re-checked only if it comes from a logon with the same name and
            // password. Otherwise the flow goes straight to login-start.
            string srcToken = userTokens[userName].GetValidToken(userName, password);
            if (!string.IsNullOrEmpty(srcToken))
            {
                // Validate Token
                string url = GenericRequestUtil.GetGenericPostUrl(ssoUrl, srcToken);
                // The cached token travels in the URL query. It is accepted only if the reply has
                // no error and names the same user, ignoring case.
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csVerifyToken, null);//驗證 Token
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    //沒有 error, 判斷 Token 是否有效
                    bool isResult;
                    TVerifyUserResult verifyResult = GenericResult<TVerifyUserResult, GenericError>.ParseGenericJson(www.text,
                        ref errorString, out isResult);
                    isValidToken = isResult && verifyResult != null && SysImport.strIsEqualIgnoreCase(verifyResult.username, userName);
                    // If the reply carries an error or fails to parse, the session is left
                    // untouched and the flow falls through to a fresh login.
                    if (isResult)
                    {
                        if (isValidToken)
                        {
                            // A valid token refreshes ReceivedTime and keeps the stored encryption
                            // value.
                            resetUserToken(sectionID, isValidToken, userName, password, srcToken, userTokens[userName].Encryption);
                        }
                        else
                        {
                            // A rejected token leaves the session with an empty token and
                            // encryption and IsLogon set to false.
                            resetUserToken(sectionID, isValidToken, userName, password, string.Empty, string.Empty);
                        }
                    }
                }
                else
                {
                    // A transport error stops the whole run, and no fresh login is attempted.
                    isContinue = false;
                    //有 error
                    errorString = www.error;

                }
                if (!string.IsNullOrEmpty(errorString))
                {
                    TextLog.writeLine(TLogType.ltError, errorString);
                }
                www.Dispose();
                www = null;
            }

            // Reached with no cached token, a rejected token, or an unparsable verify reply. The
            // section check skips the login if a newer run has started in the meantime.
            if (!isValidToken)
            {
                // Start Login
                if (isContinue && sectionID == GetSectionId(csLoginStart))
                {
                    string encryption = string.Empty;
                    string token = string.Empty;
                    errorString = string.Empty;
                    bool isValid = false;

                    // Sent with an empty Cookie header (cleanCookie true). Its result is the
                    // encryption string, and the token is read from the reply's cookie header.
                    WWW www = GenericRequestUtil.GetGenericPostWWW(ssoUrl, csLoginStart, null, true);
                    yield return www;

                    if (www.error == null)
                    {
                        TextLog.writeLine(TLogType.ltAssert, www.text);
                        bool isResult;
                        encryption = GenericResult<string, GenericError>.ParseGenericJson(www.text,
                            ref errorString, out isResult);
                        isValid = isResult && !string.IsNullOrEmpty(encryption);
                        if (isValid)
                        {
                            // Falls back to the cached token when the header is absent or holds no
                            // token cookie. If that is also empty, the run fails.
                            if (!www.responseHeaders.ContainsKey(csCookieKey) || !getToken(www.responseHeaders[csCookieKey], out token))
                            {
                                // 无Cookie 時使用 verify 的 token
                                token = srcToken;
                                TextLog.writeLine(TLogType.ltWarning, "Token is empty.");
                            }
                            isValid = !string.IsNullOrEmpty(token);
                        }
                        if (!isValid)
                        {
                            // Any failure here, including an empty encryption value, is logged as
                            // the shared unknown error and ends the run without touching the
                            // session.
                            errorString = GameMsgBase.csUnknownError;
                            isContinue = false;
                        }
                    }
                    else
                    {
                        errorString = www.error;
                        isContinue = false;
                    }
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        TextLog.writeLine(TLogType.ltError, errorString);
                    }
                    www.Dispose();
                    www = null;

                    // Checked again because a newer run may have been created while the request
                    // was in flight.
                    if (sectionID == GetSectionId(csLoginStart))
                    {
                        if (isValid == true)
                        {
                            if (isContinue)
                            {
                                // doLogin stores the final session state through resetUserToken.
                                yield return StartCoroutine(doLogin(ssoUrl, sectionID, token, userName, password, encryption));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 作實際登入
        /// </summary>
        /// <param name="ssoUrl"></param>
        /// <param name="sectionID"></param>
        /// <param name="token"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="encryption"></param>
        /// <returns></returns>
        private IEnumerator doLogin(string ssoUrl, int sectionID, string token, string userName, string password, string encryption)
        {
            string errorString = string.Empty;
            bool isValid = false;

            // Login
            string url = GenericRequestUtil.GetGenericPostUrl(ssoUrl, token);
            // The token travels in the URL query. The body is the JSON built from the server's
            // encryption value.
            WWW www = GenericRequestUtil.GetGenericJsonPostWWW(url, formatLoginPostData(userName, password, encryption), false);
            yield return www;

            if (www.error == null)
            {
                TextLog.writeLine(TLogType.ltAssert, www.text);
                bool isResult;
                TVerifyUserResult loginJsonReult = GenericResult<TVerifyUserResult, GenericError>.ParseGenericJson(www.text,
                    ref errorString, out isResult);
                // Success requires an error-free reply whose username equals the requested name,
                // ignoring case.
                isValid = isResult && loginJsonReult != null && SysImport.strIsEqualIgnoreCase(loginJsonReult.username, userName);
                // Stores the token and encryption even when the login fails, with IsLogon false,
                // so GetToken can still return the token.
                resetUserToken(sectionID, isValid, userName, password, token, encryption);
            }
            else
            {
                // On a transport error nothing is stored, so the previous session state remains.
                errorString = www.error;
            }
            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            www.Dispose();
            www = null;
        }
    }
    /// <summary>
    /// TVerifyUserResult
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TVerifyUserResult
    {
        /// <summary>
        /// The only field read from verify and login replies. It is compared with the requested
        /// user name.
        /// </summary>
        public string username = string.Empty;
    }
    /// <summary>
    /// Holds the per-user session state that VerifyUser reads before a run and rewrites through
    /// resetUserToken.
    /// </summary>
    public class TVerifyUserData
    {
        /// <summary>
        /// 單位秒,逾期超時的時間
        /// </summary>
        public const float csEffectiveTime = 120;

        /// <summary>
        /// Holds the name and password that GetValidToken and CheckLogon compare, ignoring case.
        /// </summary>
        public TLoginInfo LoginInfo;
        public bool IsLogon;
        public long ReceivedTime;
        /// <summary>
        /// IsWorking：控制醒入procedure避免重複進入
        /// </summary>
        public bool IsWorking;
        public string Token = string.Empty;
        public string Encryption = string.Empty;
        /// <summary>
        /// Resets every session field except IsWorking, which Authenticate manages around the login
        /// chain.
        /// </summary>
        public void Clear()
        {
            ReceivedTime = 0;
            LoginInfo.reset();
            Token = string.Empty;
            IsLogon = false;
            Encryption = string.Empty;
        }
        /// <summary>
        /// 取道有效的Token
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string GetValidToken(string userName, string password)
        {
            string result = string.Empty;
            // Unlike CheckLogon, this ignores the login's age, so a token older than 120 s can
            // still be offered for re-validation.
            if (IsLogon && SysImport.strIsEqualIgnoreCase(userName, LoginInfo.userName) && SysImport.strIsEqualIgnoreCase(password, LoginInfo.password))
            {
                return Token;
            }
            return result;
        }
        /// <summary>
        /// 判斷是否為同一使用者登入
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CheckLogon(string userName, string password)
        {
            if (IsLogon && SysImport.strIsEqualIgnoreCase(userName, LoginInfo.userName) && SysImport.strIsEqualIgnoreCase(password, LoginInfo.password))
            {
                // Ticks are 100 ns units. For example, a login stored 90 s ago gives TotalSeconds
                // 90, which is within the window; at 121 s the login is stale.
                TimeSpan deltaTick = new TimeSpan(System.DateTime.Now.Ticks - ReceivedTime);
                if (deltaTick.TotalSeconds <= csEffectiveTime)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
