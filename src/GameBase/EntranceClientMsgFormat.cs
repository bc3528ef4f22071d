/*
 * Builds the string lists sent as client messages: a logon message and a server-info refresh
 * request, each headed by its tag. The logon list holds, in order: the tag, the user name, the MD5
 * hex of the lowercased password, the client version, the game sign, the device info and the dress
 * config version.
 */
#region

using System.Collections.Generic;

#endregion

namespace GameBase
{
    public class EntranceClientMsgFormat
    {
        public const string ch_User_Logon = "<ch_Logon>";
        public const string ch_SI = "<ch_SI>";

        public static List<string> formatLoginInfos(TLoginInfo info)
        {
            var logonInfos = new List<string>();
            logonInfos.Add(ch_User_Logon);
            logonInfos.Add(info.userName);

            string enPasswd = MD5.getMD5StdHex32Str(info.password.ToLower());
            logonInfos.Add(enPasswd);
            logonInfos.Add(TOnlineGameInfos.instance().clientVersion);
            logonInfos.Add(TOnlineGameInfos.instance().gameSign);

            logonInfos.Add(OsImport.getDeviceInfos());

            logonInfos.Add(TOnlineGameInfos.instance().clientDressConfigVersion.ToString());
            return logonInfos;
        }

        public static List<string> formatRefreshServerInfos()
        {
            var infos = new List<string>();
            infos.Add(ch_SI);
            return infos;
        }
    }
}
