/*
 * Runs the props store's web requests as Unity coroutines. Each public call takes a fresh request
 * id, adjusts the login details, and starts a coroutine that authenticates through VerifyUser. The
 * coroutine then posts an action name and arguments to PropsStoreUrl with the user's token, parses
 * the JSON reply and reports to the delegate. Request ids are kept per action, so only the latest
 * request of each kind may send or report, and an older one still running is dropped. The props
 * list is cached after its first good reply, and purchase results are matched against that cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameBase
{
    public class ExchangeStore : MonoBehaviour, IExchangeStore    
    {
        private const string csRefreshPropsList = "get-props";
        private const string csBuyProps = "buy-props";
        public static string csRefreshMoneyInfos = "get-money";

        /// <summary>
        /// Base address every request is posted to. It is read when each request is built, so it
        /// must be set before any call.
        /// </summary>
        public string PropsStoreUrl = string.Empty;
        private IExchangeStoreDelegate propsStoreDelegate = null;

        /// <summary>
        /// Static, so ids are unique across every store instance. Each read of SectionID returns
        /// the current value and then adds one.
        /// </summary>
        private static int g_SectionId = 0;
        private Dictionary<string, int> SectionMap = new Dictionary<string, int>();
        /// <summary>
        /// Records a new id as the latest for an action, replacing the earlier one. Example: with
        /// the counter at 4, two money refreshes get ids 4 and 5, and the first then fails its
        /// check against 5.
        /// </summary>
        private int CreateSection(string key)
        {
            SectionMap[key] = SectionID;
            return SectionMap[key];
        }

        private static int SectionID
        {
            get { return g_SectionId++; }
        }

        /// <summary>
        /// Cached props list. Once it holds items, RefreshPropsList answers from it without making
        /// a request.
        /// </summary>
        private TPropsItem[] propsArray = null;

        #region IExchangeStore Members

        public IExchangeStoreDelegate PropsStoreDelegate
        {
            get { return propsStoreDelegate; }
            set { propsStoreDelegate = value; }
        }

        public void BuyProps(string ssoUrl, string userName, string password, int propsId)
        {
            int sectionId = CreateSection(csBuyProps);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine((DoBuyProps(ssoUrl,sectionId, userName, password, propsId)));
        }

        /// <summary>
        /// Linear search of the cache by id; returns null when the list is not loaded or has no
        /// item with that id.
        /// </summary>
        private TPropsItem IndexOfProps(int id)
        {
            if (propsArray == null || propsArray.Length <= 0)
                return null;
            foreach (TPropsItem props in propsArray)
            {
                if(props.id == id)
                    return props;
            }
            return null;
        }

        public void RefreshPropsList(string ssoUrl, string userName, string password)
        {
            // A cached, non-empty list is returned at once, reported as success with no error.
            if (propsArray != null && propsArray.Length > 0)
            {
                if (propsStoreDelegate != null)
                    propsStoreDelegate.didReceivePropsArray(true, propsArray, string.Empty);
                return;
            }

            int sectionId = CreateSection(csRefreshPropsList);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine(DoRefreshPropsList(ssoUrl, sectionId, userName, password));
        }
        public void RefreshMoneyInfos(string ssoUrl, string userName, string password)
        {
            int sectionId = CreateSection(csRefreshMoneyInfos);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine(DoRefreshMoneyInfos(ssoUrl, sectionId, userName, password));
        }

        #endregion

        /// <summary>
        /// Returns -1 when the action has never been requested, which differs from every id handed
        /// out, as those count up from 0.
        /// </summary>
        private int GetSectionId(string key)
        {
            if (SectionMap.ContainsKey(key))
                return SectionMap[key];
            return -1;
        }

        private IEnumerator DoRefreshPropsList(string ssoUrl, int sectionID, string userName, string password)
        {
            string errorString = string.Empty;
            bool isValid = false;
            TPropsItem[] propsItems = null;

            // Waits for authentication to finish. Only then is IsAuthenticate checked, together
            // with whether this request is still the latest of its kind.
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csRefreshPropsList))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(PropsStoreUrl,
                                                                  VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, PropsStoreUrl);
                // Posts the action name with the user name as its one argument; the final false is
                // passed through to GetGenericPostWWW.
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csRefreshPropsList, new object[] {userName}, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult;
                    propsItems = GenericResult<TPropsItem[], GenericError>.ParseGenericJson(www.text, 
                        ref errorString, out isResult);
                    if (isResult && propsItems != null)
                    {
                        // Only a parsed, non-null list replaces the cache.
                        propsArray = propsItems;
                        isValid = true;
                    }
                }
                else
                {
                    errorString = www.error;
                }
                // The request is disposed on both the success path and the error path.
                www.Dispose();
                www = null;
            }
            else
            {
                // Reached both when authentication fails and when a newer request has replaced
                // this one, so both cases log the same sign-in error.
                errorString = GameMsgBase.csSSOLoginError;
            }
            if (!String.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            
            // A replaced request reports nothing. The delegate receives the cache rather than the
            // parsed local list, so a failed request passes whatever the cache held.
            if (sectionID == GetSectionId(csRefreshPropsList) && propsStoreDelegate != null)
                propsStoreDelegate.didReceivePropsArray(isValid, propsArray, errorString);
        }

        private IEnumerator DoRefreshMoneyInfos(string ssoUrl, int sectionID, string userName, string password)
        {
            string errorString = string.Empty;
            bool isValid = false;
            TPropsMoneyInfos moneyInfos = null;

            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csRefreshMoneyInfos))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(PropsStoreUrl,
                                                                  VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, PropsStoreUrl);
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csRefreshMoneyInfos, new object[] {userName}, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult;
                    moneyInfos = GenericResult<TPropsMoneyInfos, GenericError>.ParseGenericJson(www.text, 
                        ref errorString, out isResult);
                    if (isResult && moneyInfos != null)
                    {
                        // Money infos are not cached; every call makes a new request.
                        isValid = true;
                    }
                }
                else
                {
                    errorString = www.error;
                }
                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }
            if (!String.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            
            if (sectionID == GetSectionId(csRefreshMoneyInfos) && propsStoreDelegate != null)
                propsStoreDelegate.didReceiveMoneyInfos(isValid, moneyInfos, errorString);
        }

        private IEnumerator DoBuyProps(string ssoUrl, int sectionID, string userName, string password, int propsId)
        {
            string errorString = string.Empty;
            bool isValid = false;
            TBuyPropsResult buyResult = null;
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csBuyProps))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(PropsStoreUrl,
                                                                  VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, PropsStoreUrl);
                // Buying sends the user name and the props id as text.
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csBuyProps, new object[] {userName, propsId.ToString()}, 
                    false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult;
                    buyResult = GenericResult<TBuyPropsResult, GenericError>.ParseGenericJson(www.text, 
                        ref errorString, out isResult);
                    if (isResult && buyResult != null)
                    {
                        // The bought item is taken from the cached list, so it is null if the list
                        // was never loaded or does not contain this id.
                        buyResult.props = IndexOfProps(propsId);
                        isValid = true;
                    }
                }
                else
                {
                    errorString = www.error;
                }
                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }
            if (!String.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            // A stale purchase request ends without a callback, like the other two actions.
            if (sectionID == GetSectionId(csBuyProps) && propsStoreDelegate != null)
                propsStoreDelegate.didReceiveBuyPropsResult(isValid, buyResult, errorString);
        }
    }

    /// <summary>
    /// One store item as parsed from the props-list reply; IndexOfProps matches items on id.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TPropsItem
    {
        public string resource = string.Empty;
        public string description = string.Empty;
        public int id = 0;
        public string name = string.Empty;
        public int gift_chip = 0;
        public int price = 0;
        public int exchange_chip = 0;
        public int val_time = 0;
    }
    
    /// <summary>
    /// Remaining money and chip balances parsed from the money reply and passed unchanged to
    /// didReceiveMoneyInfos.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TPropsMoneyInfos
    {
        public long remain_money = 0;
        public long remain_chip = 0;
    }
}
