/*
 * Gathers device and version hooks behind static methods. In this implementation each hook returns
 * a fixed default (0, false, an empty string, "unknown" or gsNone) and does no platform work.
 * getDeviceInfos is the only method that builds a value: it joins the OS name, a fixed unknown
 * item, the device model and the device identifier with double underscores.
 */
using System.Text;
using System.Reflection;

namespace GameBase
{
	/// <summary>
	/// 版本类型
	/// </summary>
	[Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
	public class TVersionType
	{
		public string identifer = string.Empty;
        public string iconUrl = string.Empty;    //图标的数据，base64 编码
        public int iconVersion = -1;    //图标的版本号

		public TVersionType()
		{
		}
	}

    public class OsImport
    {
        const string csDeviceInfoSeparator = "__";
        const string csDeviceUnknownItem = "unknown";

        public static int Test()
        {
            return 0;
        }

        public static bool RequireAllVersions(string versionUrl)
        {
            return false;
        }


        public static string GetGameVersions()
        {
            return string.Empty;
        }

        public static string GetDeviceIdentifer()
        {
            return csDeviceUnknownItem;
        }

        public static TVersionState CheckUpdate(string packageName)
        {
            return TVersionState.gsNone;
        }

        public static bool StartDownloadApplication(string downloadPackageName, string downloadTarget)
        {
            return false;
        }

        public static bool StartApplication(string targetPackageName, string targetMainActivity, string selfPackageName, string userName, string token)
        {
            return false;
        }

        public static string GetPluginsLibVersion()
        {
            return string.Empty;
        }

        public static string getDeviceInfos()
        {
            // The result has the shape <operating system>__unknown__<device model>__unknown,
            // because GetDeviceIdentifer also returns the unknown item here.
            StringBuilder deviceInfo = new StringBuilder();
            deviceInfo.Append(UnityEngine.SystemInfo.operatingSystem);
            deviceInfo.Append(csDeviceInfoSeparator);
            deviceInfo.Append(csDeviceUnknownItem);
            deviceInfo.Append(csDeviceInfoSeparator);
            deviceInfo.Append(UnityEngine.SystemInfo.deviceModel);
            deviceInfo.Append(csDeviceInfoSeparator);
            deviceInfo.Append(OsImport.GetDeviceIdentifer());
            return deviceInfo.ToString();
        }


        public static string GetStartupParameters()
        {
            return string.Empty;
        }
    }
}
