/*
 * Tracks marketing-campaign events for this device: a game launch and a payment, each sent to a
 * tracking web service as a GET query carrying the device id, command, game sign and platform. A
 * single persistent instance keeps a record of which events have been reported, along with the
 * identifier the server returned. That record is stored as encrypted JSON in a local file. It is
 * loaded on Awake and saved whenever a request succeeds, and each success is also forwarded to
 * GAImportBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using GameBase.EngineImport;
using Components;
using GameBase.EngineImportInterface;

namespace Components.CPA
{
    /// <summary>
    /// Persisted record; LitJson uses the field names as the JSON keys, so renaming a field loses
    /// that value from existing files.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TCPAEvenInfo
    {
        public bool gameLaunchEvent = false;
        public bool rechargeEvent = false;
        public bool registereEvent = false;
        public string identifer = string.Empty;
    }

    /// <summary>
    /// Server reply to a launch request; only identifer is read from it.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TCPAEventResult
    {
        public string identifer = string.Empty;
    }

    public class CPAEvents : MonoBehaviour
    {
        private const string csGameLaunch = "CPA-GameLaunch";
        private const string csRecharge = "CPA-Recharge";
        private string UDID = string.Empty;
        private string CPAUrl = string.Empty;

        private TCPAEvenInfo m_EventInfo = new TCPAEvenInfo();
        private const int MaxTryPostCount = 3;

        private const string csArchivesFileName = "CPAEvents.dat";

        private static readonly string CPAEventsPrefabName = "CPAEvents";

        private static CPAEvents g_CPAEvents;

        private void Awake()
        {
            // A second copy destroys itself so that only the first instance survives scene loads.
            if (g_CPAEvents != null)
            {
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }

            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
            g_CPAEvents = this;

            loadEventsRecord();
            UDID = SysUtils.getUDID();
            CPAUrl = "http://cpa.tracking.example/user/command";

            TextLog.writeLine(TLogType.ltAssert, "CPAUrl: " + CPAUrl);
        }

        private void OnDestroy()
        {
            if (g_CPAEvents == this)
            {
                g_CPAEvents = null;
            }
        }

        /// <summary>
        /// True only when both the device id and a server-issued identifier are present.
        /// </summary>
        private bool isCPAUser
        {
            get { return !string.IsNullOrEmpty(UDID) && !string.IsNullOrEmpty(m_EventInfo.identifer); }
        }

        /// <summary>
        /// When no instance exists, the prefab is instantiated. For an active prefab, Awake runs
        /// during Instantiate and assigns g_CPAEvents, so the new object is returned.
        /// </summary>
        public static CPAEvents instance()
        {
            if (g_CPAEvents == null)
            {
                GameObject cpaEventPrfeb = (GameObject) Resources.Load(CPAEventsPrefabName);
                UnityEngine.Object.Instantiate(cpaEventPrfeb);
            }

            return g_CPAEvents;
        }

		public void disposeGameLaunchEvent ()
		{
			if (!m_EventInfo.gameLaunchEvent)
			{
				StartCoroutine(doPostGameLaunchInfo(UDID, TOnlineGameInfos.instance().gameSign, Application.platform.ToString()));
			}
		}

		public void disposeRecharge ()
		{
			if (isCPAUser && !m_EventInfo.rechargeEvent)
			{
				StartCoroutine(doPostRechargeInfo(UDID, TOnlineGameInfos.instance().gameSign, Application.platform.ToString()));
			}
		}

        public void RegisterEvent()
        {

        }

        public static void ClearKeyChainData()
        {

        }

        IEnumerator doPostGameLaunchInfo (string udid, string gameSign, string Platform)
        {
            int tryCount = 0;
            TCPAEventResult result = null;
            // The query string is built once and reused for every attempt.
            string url = getEscapeUrl(CPAUrl, udid, csGameLaunch, gameSign, Platform);
            TextLog.writeLine(TLogType.ltAssert, url);

            bool isContinue = true;
            // Up to three attempts, with tryCount at 0, 1 and 2, and a one-second wait after each
            // failed request.
            while (tryCount++ < MaxTryPostCount && isContinue)
            {
                WWW www = new WWW(url);
                yield return www;
                TextLog.writeLine(TLogType.ltAssert, "doPostGameLaunchInfo: " + www.error);
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    try
                    {
                        result = JsonMapper.ToObject<TCPAEventResult> (www.text);
                    }
                    catch (Exception e)
                    {
                        TextLog.writeLine(TLogType.ltAssert, "doPostGameLaunchInfo parse error:" + e.Message);
                    }
                    // Any transport success ends the retries, even if the reply could not be
                    // parsed and result stays null.
                    isContinue = false;
                }

                www.Dispose();
                www = null;
                if (isContinue)
                {
                    yield return new WaitForSeconds(1.0f);
                }
            }

            // The record changes only when the server supplied a non-empty identifier; it is saved
            // before GAImportBase is notified.
            if (result != null && !string.IsNullOrEmpty(result.identifer))
            {
                m_EventInfo.identifer = result.identifer;
                m_EventInfo.gameLaunchEvent = true;
                saveEventsRecord();
                GAImportBase.CPAGameLaunch(m_EventInfo.identifer);
                TextLog.writeLine(TLogType.ltAssert, "CPAGameLaunch");
            }
        }

        /// <summary>
        /// Every successful request marks the payment as reported, saves the record and reports it
        /// with the stored identifier; only transport errors cause another attempt.
        /// </summary>
        IEnumerator doPostRechargeInfo (string udid, string gameSign, string Platform)
        {
            int tryCount = 0;
            bool isContinue = true;
            string  url = getEscapeUrl(CPAUrl, udid, csRecharge, gameSign, Platform);
            TextLog.writeLine(TLogType.ltAssert, url);
            while (tryCount++ < MaxTryPostCount && isContinue)
            {
                WWW www = new WWW(url);
                yield return www;
                TextLog.writeLine(TLogType.ltAssert, "doPostRechargeInfo: " + www.error);

                if (www.error == null)
                {
                    m_EventInfo.rechargeEvent = true;
                    saveEventsRecord();
                    GAImportBase.CPARecharge(m_EventInfo.identifer);
                    TextLog.writeLine(TLogType.ltAssert, "CPARecharge");
                }
                // A failed request leaves isContinue true, so the one-second wait and the next
                // attempt follow.
                isContinue = www.error != null;

                www.Dispose();
                www = null;
                if (isContinue)
                {
                    yield return new WaitForSeconds(1.0f);
                }
            }
        }

        private string getEscapeString(KeyValuePair<string, string> pair, bool isContinue)
        {
            // Both key and value are URL-escaped, so spaces or '&' in a value cannot break the
            // query.
            string str = WWW.EscapeURL(pair.Key) + "=" + WWW.EscapeURL(pair.Value);
            if (isContinue)
            {
                str += "&";
            }
            return str;
        }

        private string getEscapeKeyValuePairs(List<KeyValuePair<string, string>> keyValues)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = 0; i < keyValues.Count; i++)
            {
                // Every pair except the last gets a trailing '&': pairs a=1 and b=2 give
                // "a=1&b=2".
                builder.Append(getEscapeString(keyValues[i], i < keyValues.Count - 1));
            }

            return builder.ToString();
        }

        private const string csUDIDKey = "udid";
        private const string csCommandKey = "command";
        private const string csGameSignKey = "game";
        private const string csPlatformKey = "platform";
        private const string csCPAEventFormat = "{0}?{1}";
        /// <summary>
        /// Produces url?udid=..&amp;command=..&amp;game=..&amp;platform=.., always in that order.
        /// </summary>
        private string getEscapeUrl(string url, string udid, string command, string gameSign, string Platform)
        {
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();
            keyValues.Add(new KeyValuePair<string, string>(csUDIDKey, udid));
            keyValues.Add(new KeyValuePair<string, string>(csCommandKey, command));
            keyValues.Add(new KeyValuePair<string, string>(csGameSignKey, gameSign));
            keyValues.Add(new KeyValuePair<string, string>(csPlatformKey, Platform));
            return string.Format(csCPAEventFormat, url, getEscapeKeyValuePairs(keyValues));
        }

        private void loadEventsRecord()
        {
            string result = string.Empty;
            string filePath = UnityImport.getValidFileName(csArchivesFileName);
            string errorMsg = string.Empty;
            // A failed read is only logged; result stays empty and the default record is kept.
            if (!CryptoBase64TextFile.readFile(filePath, Configs.gameKey, out result, out errorMsg))
            {
                TextLog.writeLine(TLogType.ltError, errorMsg);
            }

            if (!string.IsNullOrEmpty(result))
            {
                // A stored record replaces the whole in-memory object, including the identifier.
                m_EventInfo = JsonMapper.ToObject<TCPAEvenInfo>(result);
            }
        }

        private void saveEventsRecord()
        {
            string filePath = UnityImport.getValidFileName(csArchivesFileName);
            string errorMsg = string.Empty;
            // The full record is rewritten as JSON, encrypted with Configs.gameKey; a failed write
            // is only logged, and the in-memory flags stay set.
            if (!CryptoBase64TextFile.writeFile(filePath, Configs.gameKey, JsonMapper.ToJson(m_EventInfo), false, out errorMsg))
            {
                TextLog.writeLine(TLogType.ltError, errorMsg);
            }
        }
    }
}
