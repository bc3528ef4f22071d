/*
 * Static upgrade gate for the client. checkUpgradeData reports an upgrade only when the given
 * version is non-empty and differs from the running client version, ignoring case, and when the
 * optional IsCanUpgradeNow handler does not veto it. doGameUpgrade then either opens DownloadUrl
 * or, if the user declines while ForceUpgrade is set, raises ForceQuit. Callers set both static
 * properties beforehand.
 */
#region

using GameBase;
using UnityEngine;

#endregion

namespace Components.Notification
{
    public class VersionControl
    {
        public delegate bool UpgradeCheckEvents();

        public delegate void ForceUpgradeQuitEvents();

        private static bool m_isForceUpgrade = false;

        private static string m_downloadUrl = string.Empty;

        public static bool ForceUpgrade
        {
            get { return m_isForceUpgrade; }
            set { m_isForceUpgrade = value; }
        }

        public static string DownloadUrl
        {
            get { return m_downloadUrl; }
            set { m_downloadUrl = value; }
        }

        public static event UpgradeCheckEvents IsCanUpgradeNow;

        public static event ForceUpgradeQuitEvents ForceQuit;

        /// <summary>
        /// 是否下载
        /// </summary>
        /// <param name="isDownload"></param>
        public static void doGameUpgrade(bool isDownload)
        {
            if (isDownload)
            {
                TextLog.writeLine(TLogType.ltAssert, "openAppDownloadUrl");
                SysUtils.openAppDownloadUrl(m_downloadUrl);
            }
            else
            {
                // Declining an upgrade that is not forced does nothing.
                if (m_isForceUpgrade && ForceQuit != null)
                {
                    ForceQuit();
                }
            }
        }

        /// <summary>
        /// 检查是否升级
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool checkUpgradeData(string version)
        {
            if (!isValidUpgradeVersion(TOnlineGameInfos.instance().clientVersion, version))
            {
                return false;
            }

            // With several handlers subscribed, a multicast delegate call returns only the last
            // handler's result.
            if (IsCanUpgradeNow != null && !IsCanUpgradeNow())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断设定的VERSION是否一致
        /// </summary>
        /// <param name="CurVersion"></param>
        /// <param name="newVersion"></param>
        /// <returns></returns>
        private static bool isValidUpgradeVersion(string CurVersion, string newVersion)
        {
            if (string.IsNullOrEmpty(newVersion))
            {
                return false;
            }

            // Any difference counts as an upgrade, in either direction: "1.3" against "1.2" and
            // "1.2" against "1.3" both return true.
            return !SysImport.strIsEqualIgnoreCase(newVersion, CurVersion) ? true : false;
        }
    }
}
