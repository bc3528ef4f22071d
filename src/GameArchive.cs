/*
 * Keeps the player's persisted settings in one lazily created instance, backed by an IniFile
 * opened with Configs.gameKey. The constructor loads the file and, when LaunchManager supplies
 * login params, records that logon and saves. Setters save immediately, and only when the value
 * differs. saveData writes the online data, server, sound, agreement and animation keys only while
 * m_Changed is set.
 */
using UnityEngine;
using GameBase;
using GameBase.EngineImport;

public class GameArchive
{
    private const string GameServerIdSection = "GameServerId";
    private const string GenericSection      = "Generic";
    private const string KeySound            = "Sound";
    private const string KeyLastJoinedServerId = "LastJoinedServerId";
    private const string ArchiveFileName     = "GameArchive.dat";
    private const string KeyAgreementVersionCode     = "AgreementVersionCode";
    private const string KeyIsPlayedSceneInitialAnimation     = "IsPlayedSceneInitialAnimation";

    private TOnlineArchiveData m_OnlineArchiveData = new TOnlineArchiveData();
    private bool m_IsSoundOpened = true;
    private string m_OnlineJoinedServerId = string.Empty;

    private static GameArchive g_GameArchive = null;
    /// <summary>
    /// Dirty flag that saveData checks. playerLogon and playerJoinOnlineGame assign it from the out
    /// results of TOnlineArchiveData.
    /// </summary>
    private bool m_Changed = false;

    private bool m_IsPlayedSceneInitialAnimation = false;

    private int m_agreementVersionCode = 0; // 用户协议的版本号

    /// <summary>
    /// Missing keys default to sound on, agreement version 0 and the initial animation not yet
    /// played. A non-numeric version leaves 0, because TryParse writes 0 on failure.
    /// </summary>
    private void readDatas()
    {
        string fileName = UnityImport.getValidFileName(ArchiveFileName);
        IniFile iniFile = new IniFile(fileName, Configs.gameKey, true);
        iniFile.readFile();

        m_OnlineJoinedServerId = iniFile.readValue(GameServerIdSection, KeyLastJoinedServerId, string.Empty);
        m_OnlineArchiveData.readDatas(iniFile);

        string valueStr = iniFile.readValue(GenericSection, KeySound, "1");
        m_IsSoundOpened = SysImport.strToBool(valueStr);

        string val = iniFile.readValue(GenericSection, KeyAgreementVersionCode, "0");
        int.TryParse(val, out m_agreementVersionCode);

        valueStr = iniFile.readValue(GenericSection, KeyIsPlayedSceneInitialAnimation, "0");
        m_IsPlayedSceneInitialAnimation = SysImport.strToBool(valueStr);
    }

    public void saveData()
    {
        if (m_Changed)
        {
            // Cleared before writing, so a second call right after does nothing.
            m_Changed = false;

            string fileName = UnityImport.getValidFileName(ArchiveFileName);
            IniFile iniFile = new IniFile(fileName, Configs.gameKey, true);
            m_OnlineArchiveData.saveData(iniFile);
            iniFile.writeValue(GameServerIdSection, KeyLastJoinedServerId, m_OnlineJoinedServerId);
            iniFile.writeValue(GenericSection, KeySound, SysImport.boolToStr(m_IsSoundOpened));

            iniFile.writeValue(GenericSection, KeyAgreementVersionCode, m_agreementVersionCode.ToString());

            iniFile.writeValue(GenericSection, KeyIsPlayedSceneInitialAnimation, SysImport.boolToStr(m_IsPlayedSceneInitialAnimation));

            iniFile.saveFile();
        }
    }

    /// <summary>
    /// Private, so Instance is the only way to create the archive. Only the user name comes from
    /// the file; a password is set only by a logon.
    /// </summary>
    private GameArchive()
    {
        m_OnlineArchiveData.reset();
        m_OnlineJoinedServerId = string.Empty;
        m_IsSoundOpened = true;

        m_IsPlayedSceneInitialAnimation = false;

        readDatas();

        TLoginStartupParams loginParams;
        if (LaunchManager.GetLoginParams(out loginParams))
        {
            m_OnlineArchiveData.playerLogon(loginParams.user_name, loginParams.sso_string, out m_Changed);
            this.saveData();
        }
    }

    public int AgreementVersionCode
    {
        get { return m_agreementVersionCode; }
        set 
        {
            if (m_agreementVersionCode != value)
            {
                m_agreementVersionCode = value;
                m_Changed = true;
                saveData();
            }
        }
    }

    public bool IsPlayedSceneInitialAnimation
    {
        get { return m_IsPlayedSceneInitialAnimation; }
        set
        {
            if (m_IsPlayedSceneInitialAnimation != value)
            {
                m_IsPlayedSceneInitialAnimation = value;
                m_Changed = true;
                saveData();
            }
        }
    }

    public static GameArchive Instance
    {
        get
        {
            // The first access reads the archive file from disk.
            if (g_GameArchive == null)
            {
                g_GameArchive = new GameArchive();
            }

            return g_GameArchive;
        }
    }

    public bool isSoundOpened
    {
        get { return m_IsSoundOpened; }
        set
        {
            if (m_IsSoundOpened != value)
            {
                m_IsSoundOpened = value;
                m_Changed = true;
                saveData();
            }
        }
    }

    public void playerLogon(string userName, string password)
    {
        m_OnlineArchiveData.playerLogon(userName, password, out m_Changed);
        this.saveData();
    }

    public TLoginInfo onlineUser
    {
        get { return m_OnlineArchiveData.userInfo; }
    }

    public void playerJoinOnlineGame(string serverId)
    {
        m_OnlineJoinedServerId = serverId;
        m_OnlineArchiveData.playerJoinedServer(serverId, out m_Changed);
        this.saveData();
    }

    public string lastJoinedOnlineServerId
    {
        get 
        {
            // Falls back to TSceneNames.DefaultScene when no server id was stored or joined.
            return (!string.IsNullOrEmpty(m_OnlineJoinedServerId)) ?
                   m_OnlineJoinedServerId : TSceneNames.DefaultScene;
        }
    }

    public bool hasValidOnlineUser()
    {
        // True only for a non-empty name other than the single-player name with a non-empty
        // password. Because the file stores no password, this needs a playerLogon first.
        return (!string.IsNullOrEmpty(onlineUser.userName)) && onlineUser.userName != Configs.csSinglePlayerName &&
               (!string.IsNullOrEmpty(onlineUser.password));
    }

    public string getValidUserName() 
    {
        string validUserName = (string.IsNullOrEmpty(onlineUser.userName)) ? Configs.csSinglePlayerName : onlineUser.userName;
        return validUserName;
    }
}
