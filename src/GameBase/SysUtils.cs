/*
 * Wraps Unity platform calls: reading the device identifier from SystemInfo and opening URLs
 * through Application.OpenURL, including an App Store review link built from the configured app
 * Id.
 */
using UnityEngine;

namespace GameBase
{
    // 平台相关的工具函数：设备标识、打开应用下载/评价地址。
    public static class SysUtils
    {
        // 应用商店评价页地址，{0}为应用Id(TOnlineGameInfos.AppID)。
        private const string csAppReviewUrlFormat = "itms-apps://itunes.apple.com/app/id{0}?action=write-review";

        // 设备唯一标识。
        public static string getUDID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        // 打开新版本的下载地址。
        public static void openAppDownloadUrl(string url)
        {
            Application.OpenURL(url);
        }

        // 打开应用商店的评价页。
        public static void openAppReviewUrl()
        {
            Application.OpenURL(string.Format(csAppReviewUrlFormat, TOnlineGameInfos.instance().AppID));
        }
    }
}
