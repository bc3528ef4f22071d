/*
 * Stores review prompt state per version and persists it. TReviewInfo holds a version, a review
 * type and how many times the player chose later. ReviewInfosMgr is a lazily created singleton
 * whose constructor loads the map from a file read through CryptoBase64TextFile with
 * Configs.gameKey. setReviewInfo updates the entry for version "1.00", writes the whole map back
 * and reports the choice to GAImportBase.
 */
using GameBase;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Components {
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TReviewInfo {
        public string version;
        public TReviewType reviewType;
        public int reviewLaterCount;

        public TReviewInfo() {
        }
        public void clear() {
            version = string.Empty;
            reviewType = TReviewType.rtNone;
            reviewLaterCount = 0;
        }

        /// <summary>
        /// Changing the type restarts the later counter, so counts never carry over from one type
        /// to another.
        /// </summary>
        public void setReviewType(TReviewType newType) {
            reviewType = newType;
            reviewLaterCount = 0;
        }

        public void increaseReviewLaterCount() {
            reviewLaterCount++;
        }
    }

    public class ReviewInfosMgr {
        private const string csArchivesFileName = "ReviewInfos.dat";
        Dictionary<string, TReviewInfo> m_ReviewItemsMap = new Dictionary<string, TReviewInfo>();

        private static ReviewInfosMgr m_ReviewInfosMgr;
        /// <summary>
        /// The number of later answers after which the entry becomes rtReviewReject.
        /// </summary>
        private int m_maxReviewLaterCount = 5;
        private float m_RandomRate = 0.5f;

        private ReviewInfosMgr() {
            loadReviewInfos();
        }

        /// <summary>
        /// The first call creates the manager, and creating it loads the saved file.
        /// </summary>
        public static ReviewInfosMgr instance() {
            if (m_ReviewInfosMgr == null) {
                m_ReviewInfosMgr = new ReviewInfosMgr();
            }
            return m_ReviewInfosMgr;
        }
        public bool IsAllowReview {
            get {
                return false;
            }
        }

        public void setReviewInfo(bool isReviewed) {
            string jsVer = "1.00".ToLower();
            TReviewInfo ret = getReviewInfo(jsVer);
            if (ret == null) {
                ret = new TReviewInfo();
                ret.clear();
                ret.version = jsVer;
            }

            if (isReviewed) {
                ret.setReviewType(TReviewType.rtReviewed);
                SysUtils.openAppReviewUrl();
            }
            else {
                // Trace from an empty entry: the first later answer moves it to rtReviewLater with
                // a count of 1. The fifth later answer raises the count from 4 to 5, which reaches
                // the limit and sets rtReviewReject, and that also resets the count to 0.
                if (ret.reviewType != TReviewType.rtReviewLater) {
                    ret.setReviewType(TReviewType.rtReviewLater);
                }
                ret.increaseReviewLaterCount();
                if (ret.reviewLaterCount >= m_maxReviewLaterCount) {
                    ret.setReviewType(TReviewType.rtReviewReject);
                }
            }

            // A new entry is added to the map here, and the whole map is saved after every answer.
            m_ReviewItemsMap[jsVer] = ret;
            saveReviewInfos();

            GAImportBase.Review(isReviewed);
        }

        private bool isMeetRandomRate() {
            // This maps a float in 0 to 100 onto 0 to 1; with a rate of 0.5 a roll of 37.2 gives
            // 0.372, which returns true.
            float ratio = Random.Range(0f, 100f) / 100.0f;
            return ratio < m_RandomRate;
        }

        private TReviewInfo getReviewInfo(string version) {
            // The key is lowercased, so a lookup matches only keys stored in lowercase.
            version = version.ToLower();
            return m_ReviewItemsMap.ContainsKey(version) ? m_ReviewItemsMap[version] : null;
        }

        private void loadReviewInfos() {
            string strText = string.Empty;

            string fileName = GameBase.EngineImport.UnityImport.getValidFileName(csArchivesFileName);
            string errMsg = string.Empty;
            // A read failure is only logged; loading goes on with whatever text came back, and
            // empty text leaves the map empty.
            if (CryptoBase64TextFile.readFile(fileName, Configs.gameKey, out strText, out errMsg) == false) {
                TextLog.writeLine(TLogType.ltError, errMsg);
            }

            if (!string.IsNullOrEmpty(strText)) {
                // Only the "1.00" entry is copied into the map; any other keys in the file are
                // dropped.
                Dictionary<string, TReviewInfo> items = LitJson.JsonMapper.ToObject<Dictionary<string, TReviewInfo>>(strText);
                string jsVer = "1.00";
                if (items.ContainsKey(jsVer)) {
                    // 以后还能版本升级，目前暂时只要有就可以被读取到
                    m_ReviewItemsMap.Add(jsVer, items[jsVer]);
                }
            }
        }

        private void saveReviewInfos() {
            // The whole map is serialized with LitJson and written back; a write failure is only
            // logged.
            string jsStr = LitJson.JsonMapper.ToJson(m_ReviewItemsMap);
            string fileName = GameBase.EngineImport.UnityImport.getValidFileName(csArchivesFileName);
            string outErrMsg;
            if (CryptoBase64TextFile.writeFile(fileName, Configs.gameKey, jsStr, false, out outErrMsg) == false) {
                TextLog.writeLine(TLogType.ltError, outErrMsg);
            }
        }
    }
}
