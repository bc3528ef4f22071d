/*
 * Keeps the locally stored player records in a dictionary keyed by lower-cased player name. The
 * records are loaded from PlayerArchives.dat when the lazily created singleton is built. save()
 * rewrites the whole file after each change to that dictionary; the avatar-exist flags stay in
 * memory only. The file holds a JSON array read and written with LitJson and, while
 * m_IsCryptoTextFile is true, passed through CryptoBase64TextFile with Configs.gameKey. The update
 * methods turn a record into a TCharacterBase, change it, and store it back through
 * setPlayerInfos.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameBase.Avatar;
using UnityImport = GameBase.EngineImport.UnityImport;
using System.Reflection;

/// <summary>
/// A stored player record, written to and read from JSON as one element of the archive array, so
/// its public fields form the file's layout.
/// </summary>
[Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
public class TPlayerArchiveItem
{
    public string playerName;
    public string password;
    public TRegion region;
    public TGrade grade;
    public TSex sex;
    public Int64 coins;
    public Int64 chip;
    /// <summary>
    /// Four slots, indexed by position in TAvatarDefinitions.MeshCategories, so that array must
    /// have at most four entries.
    /// </summary>
    public TAvatarItem[] avatars = new TAvatarItem[4] { new TAvatarItem(), new TAvatarItem(), new TAvatarItem(), new TAvatarItem() };
    //上次登录的服务器名字
    public string LastLogonServerName;
    //具体的新手引导步骤的提示按钮的展示次数
    public Dictionary<string, int> PlayerGuideShowTimes = new Dictionary<string, int>();

    public void clear()
    {
        playerName = String.Empty;
        password = String.Empty;
        sex = TSex.sxFemale;
        grade.reset();
        region.reset();
        coins = 0;
        chip = 0;
        LastLogonServerName = String.Empty;
        PlayerGuideShowTimes.Clear();
    }

    /// <summary>
    /// Builds a new character from the record; empty avatar slots are skipped, so the character's
    /// avatar holds only the stored items.
    /// </summary>
    public TCharacterBase getPlayerInfos()
    {
        TCharacterBase chr = new TCharacterBase();
        chr.m_Name = playerName;
        chr.m_Sex = sex;
        chr.m_Coins = coins;
        chr.m_Grade = grade;
        chr.m_Region = region;
        chr.m_Chip = chip;
        chr.m_Avatar.clear();
        for (int i = 0; i < TAvatarDefinitions.MeshCategories.Length; i++)
        {
            if (!avatars[i].isEmpty())
            {
                chr.m_Avatar.setAvatarItemByCategory(avatars[i].type, avatars[i]);
            }
        }
        return chr;
    }

    /// <summary>
    /// Copies the character back into the record; a category whose item is empty leaves the stored
    /// slot unchanged.
    /// </summary>
    public void setPlayerInfos(TCharacterBase chr)
    {
        playerName = chr.m_Name;
        sex = chr.m_Sex;
        coins = chr.m_Coins;
        grade = chr.m_Grade;
        region = chr.m_Region;
        chip = chr.m_Chip;
        for (int i = 0; i < TAvatarDefinitions.MeshCategories.Length; i++)
        {
            TAvatarItem item = chr.m_Avatar.getAvatarItemByCategory(TAvatarDefinitions.MeshCategories[i]);
            if (!item.isEmpty())
            {
                avatars[i] = item;
            }
        }
    }
}

/// <summary>
/// 负责读取和维护本机的用户记录
/// </summary>
public class PlayerArchiveMgr
{
    private const String csArchivesFileName = "PlayerArchives.dat";

    private Dictionary<string, TPlayerArchiveItem> m_ItemsMap = new Dictionary<string, TPlayerArchiveItem>();
    /// <summary>
    /// Avatar-exist flags keyed by trimmed, lower-cased name; save() does not write them.
    /// </summary>
    private Dictionary<string, bool> m_AvatarExistMap = new Dictionary<string, bool>();

    //When running in IOS, switch this to false!!!
    private bool m_IsCryptoTextFile = true;

    /// <summary>
    /// Created on the first instance() call, whose constructor loads the file.
    /// </summary>
    static private PlayerArchiveMgr g_PlayerArchiveMgr;
    private PlayerArchiveMgr()
    {
        // Field initializers run before this body, so m_ItemsMap already exists when read() and
        // the setPlayerInfos it may call use it.
        read();
    }

    static public PlayerArchiveMgr instance()
    {
        if (g_PlayerArchiveMgr == null)
        {
            g_PlayerArchiveMgr = new PlayerArchiveMgr();
        }
        return g_PlayerArchiveMgr;
    }

    /// <summary>
    /// Returns false for users that were never set.
    /// </summary>
    public bool GetAvatarExist(String user)
    {
        user = user.Trim().ToLower();
        return m_AvatarExistMap.ContainsKey(user) && m_AvatarExistMap[user];
    }

    public void SetAvatarExist(String user, bool exist)
    {
        user = user.Trim().ToLower();
        m_AvatarExistMap[user] = exist;
    }


    /// <summary>
    /// Creates a record for an unknown user before storing the server name, then saves the whole
    /// archive.
    /// </summary>
    public void SetLastLogonServer(String user, String serverName)
    {
        user = user.Trim().ToLower();
        TPlayerArchiveItem itemChr = getPlayerArchive(user);
        if (itemChr == null)
        {
            itemChr = new TPlayerArchiveItem();
            itemChr.playerName = user;
            setPlayerArchive(user, itemChr);
        }
        itemChr.LastLogonServerName = serverName;
        save();
    }

    /// <summary>
    /// 新手引导：增加按钮提示出现的次数
    /// </summary>
    /// <param name="user"></param>
    /// <param name="guideStepName"></param>
    public void AddPlayerGuideShowTimes(String user, String guideStepName)
    {
        // getPlayerArchive lower-cases the name itself, so this lookup matches records stored
        // under the lower-case key.
        TPlayerArchiveItem itemChr = getPlayerArchive(user);
        if (itemChr == null)
        {
            itemChr = new TPlayerArchiveItem();
            itemChr.playerName = user;
            setPlayerArchive(user.ToLower(), itemChr);
        }
        // The first showing stores 1 and each later one adds 1, e.g. three calls for one step
        // leave 3.
        if (!itemChr.PlayerGuideShowTimes.ContainsKey(guideStepName))
        {
            itemChr.PlayerGuideShowTimes.Add(guideStepName, 1);
        }
        else
        {
            itemChr.PlayerGuideShowTimes[guideStepName] ++;
        }
        save();
    }

    /// <summary>
    /// 新手引导：获取按钮提示出现的次数
    /// </summary>
    /// <param name="user"></param>
    /// <param name="guideStepName"></param>
    /// <returns></returns>
    public int GetHelpTipShowTimes(String user, String guideStepName)
    {
        // Returns 0 when the user or the step has no record.
        TPlayerArchiveItem itemChr = getPlayerArchive(user);
        if (itemChr == null || !itemChr.PlayerGuideShowTimes.ContainsKey(guideStepName))
        {
            return 0;
        }
        else
        {
            return itemChr.PlayerGuideShowTimes[guideStepName];
        }
    }
    public String GetLastLogonServer(String user)
    {
        user = user.Trim().ToLower();
        TPlayerArchiveItem itemChr = getPlayerArchive(user);
        return itemChr == null ? String.Empty : itemChr.LastLogonServerName;
    }

    /// <summary>
    /// Keys the record by the lower-cased character name and saves after storing it; a null
    /// character is ignored. When the avatar has no base info, each mesh category first gets the
    /// default item for the character's sex, which also changes the character passed in.
    /// </summary>
    public void setPlayerInfos(TCharacterBase chr)
    {
        if (chr == null)
        {
            return;
        }
        string iName = chr.m_Name.ToLower();
        TPlayerArchiveItem itemChr = getPlayerArchive(iName);
        if (itemChr == null)
        {
            itemChr = new TPlayerArchiveItem();
        }
        if (chr.m_Avatar.isEmptyBaseInfo())
        {
            foreach (String cty in TAvatarDefinitions.MeshCategories)
            {
                TAvatarItem item = TCharacterCategories.getDefaultAvatarItem(chr.m_Sex, cty);
                chr.m_Avatar.setAvatarItemByCategory(cty, item);
            }
        }
        itemChr.setPlayerInfos(chr);
        m_ItemsMap[iName] = itemChr;
        save();
    }

    /// <summary>
    /// Builds the record used when the archive is empty: a reset character with the given name and
    /// sex, upgradeExp 50, a fixed region and the default avatar item for each mesh category.
    /// </summary>
    private TCharacterBase createDefalutCharacter(string name, TSex sx)
    {
        TCharacterBase res = new TCharacterBase();
        res.reset();
        res.m_Name = name;
        res.m_Sex = sx;
        res.m_Grade.upgradeExp = 50;
        res.m_Region.regionID = "00";
        res.m_Region.regionName = "广东.深圳";
        foreach (string cat in TAvatarDefinitions.MeshCategories)
        {
            TAvatarItem item = TCharacterCategories.getDefaultAvatarItem(res.m_Sex, cat);
            res.m_Avatar.setAvatarItemByCategory(cat, item);
        }
        return res;
    }

    /// <summary>
    /// Without a record, a blank one carrying only the name is used, so setPlayerInfos stores a new
    /// record under that name with the given chips.
    /// </summary>
    public void updatePlayerChips(String playerName, Int64 chips)
    {
        TPlayerArchiveItem itemChr = getPlayerArchive(playerName);
        if (itemChr == null)
        {
            itemChr = new TPlayerArchiveItem();
            itemChr.playerName = playerName;
        }
        TCharacterBase chr = itemChr.getPlayerInfos();
        chr.m_Chip = chips;
        setPlayerInfos(chr);
    }

    /// <summary>
    /// update the player avatar type
    /// </summary>
    /// <param name="playerName"></param>
    /// <param name="newAvatarType"></param>
    public void updatePlayerAvatarType(String playerName, TAvatarType newAvatarType)
    {
        TPlayerArchiveItem itemChr = getPlayerArchive(playerName);
        if (itemChr == null)
        {
            itemChr = new TPlayerArchiveItem();
            itemChr.playerName = playerName;
        }
        TCharacterBase chr = itemChr.getPlayerInfos();
        
        // The avatar is replaced only when its base info differs, so equal base info keeps the
        // existing items.
        if (!TAvatarType.isEqualBaseInfo(chr.m_Avatar, newAvatarType))
        {
            chr.m_Avatar = newAvatarType;
        }
        setPlayerInfos(chr);
    }

    public TCharacterBase getPlayerInfos(string playerName)
    {
        if (String.IsNullOrEmpty(playerName))
        {
            return null;
        }
        TPlayerArchiveItem itemChr = getPlayerArchive(playerName);
        return itemChr == null ? null : itemChr.getPlayerInfos();
    }

    /// <summary>
    /// Returns null when no record exists under the lower-cased name.
    /// </summary>
    private TPlayerArchiveItem getPlayerArchive(string playerName)
    {
        playerName = playerName.ToLower();
        TPlayerArchiveItem item = null;
        if (m_ItemsMap.ContainsKey(playerName))
        {
            item = m_ItemsMap[playerName];
        }
        return item;
    }

    private void setPlayerArchive(String playerName, TPlayerArchiveItem archiveItem)
    {
        if (archiveItem != null)
        {
            m_ItemsMap[playerName] = archiveItem;
        }
    }

    /// <summary>
    /// A missing file, or a read error (which is logged), leaves content empty, and then nothing is
    /// parsed.
    /// </summary>
    private void read()
    {
        string content = String.Empty;
        string fileName = UnityImport.getValidFileName(csArchivesFileName);
        if (System.IO.File.Exists(fileName))
        {
            string errCause = string.Empty;
            if (m_IsCryptoTextFile)
            {
                if (!CryptoBase64TextFile.readFile(fileName, Configs.gameKey, out content, out errCause))
                {
                    TextLog.writeLine(TLogType.ltError, errCause);
                }
            }
            else
            {
                if (!TextFile.readFile(fileName, out content, out errCause))
                {
                    TextLog.writeLine(TLogType.ltError, errCause);
                }
            }
        }

        if (!String.IsNullOrEmpty(content))
        {
            TPlayerArchiveItem[] pls = LitJson.JsonMapper.ToObject<TPlayerArchiveItem[]>(content);
            for (int i = 0; i < pls.Length; i++)
            {
                // Records are keyed by lower-case name, so a later record with the same name
                // replaces an earlier one.
                setPlayerArchive(pls[i].playerName.ToLower(), pls[i]);
            }
        }
        //如果没有任何记录，则自动创建第一个记录。
        if (m_ItemsMap.Count == 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the sex value is 0 or 1.
            // setPlayerInfos then saves, which writes the file on a first run.
            TCharacterBase chr = createDefalutCharacter("单机用户", (TSex)UnityEngine.Random.Range(0, 2));
            setPlayerInfos(chr);
        }
    }

    /// <summary>
    /// Rewrites the whole archive as a JSON array of every record in dictionary order; write
    /// failures are logged, not thrown.
    /// </summary>
    private void save()
    {
        //遍历记录，存入到文件
        LitJson.JsonWriter jsonWr = new LitJson.JsonWriter();

        TPlayerArchiveItem[] pls = new TPlayerArchiveItem[m_ItemsMap.Count];
        int idx = 0;
        foreach (KeyValuePair<string, TPlayerArchiveItem> kvp in m_ItemsMap)
        {
            pls[idx++] = kvp.Value;
        }
        LitJson.JsonMapper.ToJson(pls, jsonWr);

        string fileName = UnityImport.getValidFileName(csArchivesFileName);
        string errCause;
        if (m_IsCryptoTextFile)
        {
            if (!CryptoBase64TextFile.writeFile(fileName, Configs.gameKey, jsonWr.ToString(), false, out errCause))
            {
                TextLog.writeLine(TLogType.ltError, errCause);
            }
        }
        else
        {
            if (!TextFile.writeFile(fileName, jsonWr.ToString(), false, out errCause))
            {
                TextLog.writeLine(TLogType.ltError, errCause);
            }
        }
    }
}
