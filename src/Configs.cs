/*
 * Holds the game's fixed identity strings and switchable static settings, and fills the shared
 * TOnlineGameInfos singleton with connection and timing values. initOnlineGameInfos sets the fixed
 * values first and then calls readCustomOnlineConfigs. Values from the custom config therefore
 * replace the defaults for the FPS, log, keychain, test-card and entrance host settings.
 */
using UnityEngine;
using GameBase;
using ChinesePokerAI;

public class Configs
{
    public const string csClientVersion               = "1.00";
    public const string csGameName                    = "碰胡子";
    public const string csSinglePlayerName            = "单机用户";

    private const string g_GameKey = "YOUR_GAME_KEY";

    private const string csCustomOnlineConfigsFile = "CustomOnlineConfigs.txt";

    private const string csGenericSection             = "Generic";

    private static TSingleGameCfgs g_SingleCfgs;

    private static bool g_IsReadSingleGameCfgs = false;

    public static string GameTitle
    {
        // Game name and client version joined by an underscore.
        get { return string.Format("{0}_{1}", csGameName, csClientVersion); }
    }

    public static string g_UserName = string.Empty;
    public static string g_Password = string.Empty;

    public static bool g_IsFpsVisbile = false;
    public static string g_OnlineHelpUrl = "http://www.portal.example/guide/rule/embed_penghuzi.html";

    public static bool g_IsLogMessage = false;

    public static bool g_IsClearKeyChain = false;
    public static bool g_IsTestCards = false;
    public static string g_EntranceHost = "login.example"; // 入口（登录）服务器地址，[Generic] EntranceHost

    public static string csAgreementFileName = "registration-agreement.txt";

    public static readonly string[] Computer_Female_Names = { "樱花雨", "紫云" };
    public static readonly string[] Computer_Male_Names = { "看牌别看我", "你睡我不睡" };

    /// <summary>
    /// A file on disk takes priority over the bundled TextAsset. Each key in the Generic section
    /// falls back to the current static value when absent, so missing keys, or a missing source,
    /// leave the defaults untouched.
    /// </summary>
    private static void readCustomOnlineConfigs()
    {
        string cfgFileName = GameBase.EngineImport.UnityImport.getValidFileName(csCustomOnlineConfigsFile);
        IniFile configFile = null;

        if (System.IO.File.Exists(cfgFileName))
        {
            configFile = new IniFile(cfgFileName);
            configFile.readFile();
        }
        else
        {
            // Resources.Load takes names without an extension, so only the part before the last
            // dot is used.
            int index = csCustomOnlineConfigsFile.LastIndexOf('.');
            string extFileName = csCustomOnlineConfigsFile.Substring(0, index);
            TextAsset fileTextAsset = Resources.Load<TextAsset>(extFileName);
            if (fileTextAsset != null)
            {
                configFile = new IniFile(string.Empty);
                configFile.parseText(fileTextAsset.text);
            }
        }

        if (configFile != null)
        {
            string val = configFile.readValue(csGenericSection, "FPS", SysImport.boolToStr(g_IsFpsVisbile));
            g_IsFpsVisbile = SysImport.strToBool(val);

            val = configFile.readValue(csGenericSection, "LogMessage", SysImport.boolToStr(g_IsLogMessage));
            g_IsLogMessage = SysImport.strToBool(val);

            val = configFile.readValue(csGenericSection, "ClearKeyChain", SysImport.boolToStr(g_IsClearKeyChain));
            g_IsClearKeyChain = SysImport.strToBool(val);

            val = configFile.readValue(csGenericSection, "TestCard", SysImport.boolToStr(g_IsTestCards));
            g_IsTestCards = SysImport.strToBool(val);

            g_EntranceHost = configFile.readValue(csGenericSection, "EntranceHost", g_EntranceHost);
        }
    }

    public static void initOnlineGameInfos()
    {
        TOnlineGameInfos gInfos = TOnlineGameInfos.instance();
        gInfos.singleTaskUrl = "http://api.portal.example/3dtask-client-greater-1.17/json/invoke";

        gInfos.AppID = "YOUR_APP_ID";
        gInfos.port = 3000;
        gInfos.gameSign = "3DPENGHUZI";
        // Reads the dress config version from its singleton at this point.
        gInfos.clientDressConfigVersion = Generic.Store.DressExtraConfigs.instance().version;
        gInfos.clientVersion = csClientVersion;
        gInfos.msActivityConnectionTime = 60000;
        // Also bounds the seat indices accepted by CharacterCfg.getAngleOffset and getPosOffset.
        gInfos.minPlayerCount = 4;
        gInfos.msMaxWarningTime = 5000; 
        gInfos.msTimeBankSpan = 10000;
        gInfos.msMaxOverTime = 8000;

        //read from userspecific file:
        readCustomOnlineConfigs();
    }

    /// <summary>
    /// Builds updater settings with auto-update on. The caption is converted from the default
    /// encoding to the shared-memory encoding.
    /// </summary>
    public static TVersionUpdaterConfig getDefaultUpdateConfig(string exeName, string version) 
    {
        TVersionUpdaterConfig cfg = new TVersionUpdaterConfig()
        {
            updaterUrl       = "http://vol.updater.example/download/3DPengHuZiInfo.vol",
            gameExeName      = exeName,
            gameVersion      = version,
            isAutoUpdate     = true,
            gameCaption      = SysImport.convertString(csGameName, SysImport.getDefaultEncoding(), TSharedMemoryData.encoding),
        };

        return cfg;
    }

    public static string gameKey
    {
        get { return g_GameKey; }
    }
}
