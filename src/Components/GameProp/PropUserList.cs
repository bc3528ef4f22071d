/*
 * Keeps two kinds of per-player records. UserListBase holds lowercased user names, joins them with
 * a separator, writes them through CryptoBase64TextFile whenever a new name is added, and reads
 * them back in loadRecords. PropUserList is a lazily created singleton that also keeps each
 * player's server id and progress counters, in memory only. It uses them to tell whether valid
 * progress was recorded under a different server.
 */
using UnityEngine;
using System.Collections.Generic;

using GameBase;

namespace Components.GameProp
{
    public class UserListBase
    {
        private List<string> UserNameList = new List<string>();
        private string m_ArchivesFileName = string.Empty;
        private static readonly string csUserNamesSeparator = "<;>";

        public void setArchivesFile(string archivesFile)
        {
            m_ArchivesFileName = archivesFile;
        }

        /// <summary>
        /// Case-insensitive, because names are stored lowercased. A null or empty name is never
        /// reported as present.
        /// </summary>
        public bool isExist(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                return false;
            var n = userName.ToLower();
            return UserNameList != null && UserNameList.Contains(n);
        }

        /// <summary>
        /// Each new name rewrites the whole file. A duplicate in any letter case is skipped without
        /// saving.
        /// </summary>
        public void AddUser(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                return;
            var n = userName.ToLower();
            if (!isExist(n))
            {
                UserNameList.Add(n);
                saveRecords();
            }
        }

        private void stringToUserList(string str)
        {
            // Replaces the list rather than merging into it.
            UserNameList.Clear();
            if (str != null && str != string.Empty)
            {
                // StringSplitOptions.None keeps empty entries, so stored text "a<;><;>b" reads
                // back as three names, one of them empty.
                var nameList = str.Split(new[] { csUserNamesSeparator }, System.StringSplitOptions.None);
                if (nameList != null)
                    UserNameList.AddRange(nameList);
            }
        }

        private string userListToString()
        {
            var s = string.Empty;
            if (UserNameList != null)
                s = string.Join(csUserNamesSeparator, UserNameList.ToArray());

            return s;
        }

        public static void ClearKeyChainData()
        {
        }

        protected void loadRecords()
        {
            // With no file name set, nothing is read; saveRecords follows the same rule.
            if (string.IsNullOrEmpty(m_ArchivesFileName))
                return;

            var value = string.Empty;
            var fileName = GameBase.EngineImport.UnityImport.getValidFileName(m_ArchivesFileName);
            var errorInfo = string.Empty;
            // On a read failure the error is logged, and the list is still rebuilt from whatever
            // value holds.
            if (!CryptoBase64TextFile.readFile(fileName, Configs.gameKey, out value, out errorInfo))
            {
                TextLog.writeLine(TLogType.ltError, errorInfo);
            }
            stringToUserList(value);
        }

        protected void saveRecords()
        {
            if (string.IsNullOrEmpty(m_ArchivesFileName))
                return;

            var fileName = GameBase.EngineImport.UnityImport.getValidFileName(m_ArchivesFileName);
            var errorInfo = string.Empty;
            if (!CryptoBase64TextFile.writeFile(fileName, Configs.gameKey, userListToString(), false, out errorInfo))
            {
                TextLog.writeLine(TLogType.ltError, errorInfo);
            }
        }
    }

    public class TPlayerPropItem
    {
        public string playerName;
        public string serverId;
        public int duiJu;
        public int duiJuLimit;

        public bool isValidProcess()
        {
            // Progress is valid when duiJu lies between 1 and duiJuLimit inclusive: 3 of 5 is
            // valid, while 0 or 6 of 5 is not.
            return duiJu > 0 && duiJu <= duiJuLimit;
        }

        public void setValue(string serverId, int duiJu, int duiJuLimit)
        {
            this.serverId = serverId;
            this.duiJu = duiJu;
            this.duiJuLimit = duiJuLimit;
        }
    }

    public class PropUserList : UserListBase
    {
        private const string csPropProcessArchives = "PropProcessArchives.dat";
        private static PropUserList g_Instance;
        public static PropUserList Instance
        {
            get
            {
                if (g_Instance == null)
                    g_Instance = new PropUserList();
                return g_Instance;
            }
        }

        Dictionary<string, TPlayerPropItem> m_ItemsMap = new Dictionary<string, TPlayerPropItem>();

        private PropUserList()
        {
            setArchivesFile(csPropProcessArchives);
            loadRecords();
        }

        /// <summary>
        /// True only when a record exists, its server id differs ignoring case, and its progress is
        /// valid. With a stored "S1" at 2 of 3, asking with "s2" gives true and asking with "s1"
        /// gives false.
        /// </summary>
        public bool IsResetProp(string playerName, string serverId)
        {
            var info = getPlayerPropInfo(playerName);
            return info != null && !SysImport.strIsEqualIgnoreCase(serverId, info.serverId) && info.isValidProcess();
        }

        private TPlayerPropItem getPlayerPropInfo(string playerName)
        {
            // Keys are lowercased names. A null name throws here.
            playerName = playerName.ToLower();
            TPlayerPropItem info = null;
            if (m_ItemsMap.ContainsKey(playerName))
            {
                info = m_ItemsMap[playerName];
            }
            return info;
        }

        /// <summary>
        /// Creates the record the first time a player is seen. Otherwise it overwrites the server
        /// id and counters only when one of them changed.
        /// </summary>
        public void updatePlayerPropStatus(string playerName, string serverId, TEquipedPropStatus propStatus)
        {
            var info = getPlayerPropInfo(playerName);
            if (info == null)
            {
                info = new TPlayerPropItem();
                info.playerName = playerName.ToLower();
                info.setValue(serverId, propStatus.duiJu, propStatus.duiJuLimit);

                setPlayerPropInfo(info.playerName, info);
            }
            else
            {
                if (!SysImport.strIsEqualIgnoreCase(serverId, info.serverId) || info.duiJu != propStatus.duiJu || info.duiJuLimit != propStatus.duiJuLimit)
                {
                    info.setValue(serverId, propStatus.duiJu, propStatus.duiJuLimit);
                    setPlayerPropInfo(info.playerName, info);
                }
            }
        }

        private void setPlayerPropInfo(string playerName, TPlayerPropItem archiveItem)
        {
            if (archiveItem != null)
            {
                m_ItemsMap[playerName] = archiveItem;
            }
        }
    }
}
