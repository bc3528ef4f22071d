/*
 * Holds everything learned during entrance sign-in: the login target and result, settings from the
 * logon reply, the character, and the server list that EntranceCommBase fills one entry at a time.
 * getServer and getServerByIdentifer hand out copies, while unlockServer edits the stored entries
 * in place. deepCopy builds an independent copy through assign.
 */
using System.Collections.Generic;

namespace GameBase {
  public class EntranceCommDataBase {
    public List<TGameServerBase> m_ServerList = new List<TGameServerBase>();
    public TLoginResult m_LoginResult;
    public string m_HostName;
    public int m_Port;
    public string m_ServerVersion;
    public int m_ChatInterval_Ms;
    public int m_MaxChatCount;
    public TLoginInfo m_LoginInfo;
    public TGameServerBase m_SelectedServer;
    public TCharacterBase m_Character = new TCharacterBase();
    public bool m_IsPromotionsExist;
    public TDressExpiredMessage m_DressExpiredMessage;
    public string m_RechargePropResource = string.Empty;
    public string m_RunningScenesId = string.Empty;

    public bool addServer(TGameServerBase serverBase) {
      if (m_ServerList != null) {
        m_ServerList.Add(serverBase);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The out value is never null. For an index outside 0 to serverCount-1 it is a freshly reset
    /// server and the method returns false; otherwise it is a copy of the entry.
    /// </summary>
    public bool getServer(int idx, out TGameServerBase server) {
      server = new TGameServerBase();
      server.reset();
      if (idx >= 0 && idx < serverCount) {
        server.assign(m_ServerList[idx]);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The first case-insensitive id match wins and is returned as a copy; the result is null when
    /// no entry matches.
    /// </summary>
    public TGameServerBase getServerByIdentifer(string serverId) {
      for (int i = 0; i < m_ServerList.Count; i++) {
        TGameServerBase m_ServerBase = m_ServerList[i];
        if (serverId.strIsEqualIgnoreCase(m_ServerBase.m_ServerId)) {
          TGameServerBase tmp = new TGameServerBase();
          tmp.assign(m_ServerBase);
          return tmp;
        }
      }
      return null;
    }

    public int serverCount {
      get {
        if (m_ServerList != null)
          return m_ServerList.Count;
        return 0;
      }
    }

    /// <summary>
    /// Restores the values signIn needs to start again, chiefly lrNone, and empties the server
    /// list.
    /// </summary>
    public void clear() {
      m_LoginResult = TLoginResult.lrNone;
      m_HostName = string.Empty;
      m_Port = 0;
      m_IsPromotionsExist = false;
      m_ServerVersion = string.Empty;
      m_RunningScenesId = string.Empty;
      m_DressExpiredMessage.clear();
      m_ChatInterval_Ms = 0;
      m_MaxChatCount = 0;
      m_LoginInfo.reset();
      m_Character.reset();
      m_ServerList.Clear();
      m_RechargePropResource = string.Empty;
      m_SelectedServer = null;
    }

    public virtual EntranceCommDataBase deepCopy() {
      var res = new EntranceCommDataBase();
      res.assign(this);
      return res;
    }

    public void unlockServer(string serverId) {
      for (int i = 0; i < m_ServerList.Count; i++) {
        // Every entry with this id that is locked becomes unlocked in the stored list itself;
        // entries in other states are left alone.
        if (serverId.strIsEqualIgnoreCase(m_ServerList[i].m_ServerId) &&
            m_ServerList[i].m_State == TGameServerState.gstLock) {
          m_ServerList[i].m_State = TGameServerState.gstUnlock;
        }
      }
    }

    public virtual void assign(EntranceCommDataBase srcData) {
      // Assigning an object to itself does nothing. Otherwise the fields are cleared first, so a
      // null source leaves cleared data.
      if (srcData != this) {
        clear();
        if (srcData != null) {
          m_LoginResult = srcData.m_LoginResult;
          m_HostName = srcData.m_HostName;
          m_Port = srcData.m_Port;
          m_IsPromotionsExist = srcData.m_IsPromotionsExist;
          m_ServerVersion = srcData.m_ServerVersion;
          m_DressExpiredMessage = srcData.m_DressExpiredMessage;
          m_RunningScenesId = srcData.m_RunningScenesId;
          m_ChatInterval_Ms = srcData.m_ChatInterval_Ms;
          m_MaxChatCount = srcData.m_MaxChatCount;
          m_LoginInfo = srcData.m_LoginInfo;
          m_Character.assign(srcData.m_Character);
          for (int i = 0; i < srcData.m_ServerList.Count; i++) {
            TGameServerBase serverBase = srcData.m_ServerList[i];
            // Server entries are deep-copied one by one, so the copy's list shares no entries with
            // the source.
            m_ServerList.Add(serverBase.deepCopy());
          }
          // The selected server is copied as a reference, so it is not one of the newly copied
          // list entries.
          m_SelectedServer = srcData.m_SelectedServer;
          m_RechargePropResource = srcData.m_RechargePropResource;
        }
      }
    }
  }
}
