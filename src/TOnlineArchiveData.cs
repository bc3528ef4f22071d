/*
 * Tracks the last logged-on user and, for each user name, the last joined server, stored in the
 * OnlineGame section of an IniFile. Server entries use the key JoinedServer_ plus the user name,
 * and an empty user name maps to the single-player name. Only the user name is persisted; the
 * password stays in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using GameBase;

public class TOnlineArchiveData
{
    private const string KeyUserName = "UserName";
    private const string KeyPassword = "Password";
    private const string OnlineGameSection = "OnlineGame";
    private const string KeyOnlineLastJoinedServerId = "JoinedServer_";
    private TLoginInfo m_LastUserInfo;
    private Dictionary<string, string> m_LastJoinedServersMap = new Dictionary<string, string>();

    private string formatJoinedServerKey(string userName)
    {
        return KeyOnlineLastJoinedServerId + userName;
    }

    public void reset()
    {
        m_LastJoinedServersMap.Clear();
        m_LastUserInfo.reset();
    }

    /// <summary>
    /// Takes keys with the prefix, a non-empty suffix and a non-empty value; for example,
    /// JoinedServer_u1=FireIsland maps u1 to FireIsland.
    /// </summary>
    public void readDatas(IniFile iniFile)
    {
        Dictionary<string, string> onlineSection = iniFile.getSection(OnlineGameSection);
        if (onlineSection != null)
        {
            int prefixLen = KeyOnlineLastJoinedServerId.Length;
            foreach (KeyValuePair<string, string> item in onlineSection)
            {
                if (!string.IsNullOrEmpty(item.Value) && item.Key.StartsWith(KeyOnlineLastJoinedServerId))
                {
                    string tmp = item.Key.Substring(prefixLen);
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        m_LastJoinedServersMap[tmp] = item.Value;
                    }
                }
            }
        }

        m_LastUserInfo.userName = iniFile.readValue(OnlineGameSection, KeyUserName, string.Empty);
    }

    public TLoginInfo userInfo
    {
        get { return m_LastUserInfo; }
    }

    /// <summary>
    /// Both values are trimmed, then compared ignoring case. A case-only change reports no change,
    /// even though the new casing is stored in memory.
    /// </summary>
    public void playerLogon(string userName, string password, out bool changed)
    {
        userName = userName.Trim();
        password = password.Trim();

        changed = !SysImport.strIsEqualIgnoreCase(userName, m_LastUserInfo.userName) ||
                  !SysImport.strIsEqualIgnoreCase(password, m_LastUserInfo.password);

        m_LastUserInfo.userName = userName;
        m_LastUserInfo.password = password;
    }

    private string getValidUserName(string userName)
    {
        return (userName != string.Empty) ? userName : Configs.csSinglePlayerName;
    }

    public string lastJoinedServerId
    {
        // Returns the stored server only when it names one of TSceneNames.csGameScenes, otherwise
        // DefaultScene.
        get
        {
            string userName = getValidUserName(userInfo.userName);
            if (m_LastJoinedServersMap.ContainsKey(userName))
            {
                int index = TSceneNames.getSceneIndexById(m_LastJoinedServersMap[userName]);
                if (index >= 0)
                {
                    return m_LastJoinedServersMap[userName];
                }
            }

            return TSceneNames.DefaultScene;
        }
    }

    public void playerJoinedServer(string serverId, out bool changed)
    {
        changed = false;

        string userName = getValidUserName(userInfo.userName);
        // Unlike playerLogon, this comparison is case-sensitive.
        if (!m_LastJoinedServersMap.ContainsKey(userName) || !SysImport.strIsEqual(serverId, m_LastJoinedServersMap[userName]))
        {
            m_LastJoinedServersMap[userName] = serverId;
            changed = true;
        }
    }

    public void saveData(IniFile iniFile)
    {
        iniFile.writeValue(OnlineGameSection, KeyUserName, m_LastUserInfo.userName);

        foreach (KeyValuePair<string, string> item in m_LastJoinedServersMap)
        {
            iniFile.writeValue(OnlineGameSection, formatJoinedServerKey(item.Key), item.Value);
        }
    }
}
