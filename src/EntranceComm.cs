/*
 * Builds the login request for the entrance server and parses its replies into the shared
 * m_CommDataBase. getEntranceLoginInfos returns positional fields led by the message tag. The
 * receive handlers read fixed string indexes, store the parsed data, and for dress-expiry and
 * avatar-end events notify the delegate cast to IEntranceCommDelegate.
 */
using System.Collections.Generic;
using GameBase;

public class EntranceComm : EntranceCommBase
{
    public EntranceComm()
    {
    }

    protected override List<string> getEntranceLoginInfos(TLoginInfo info)
    {
        List<string> list = new List<string>();
        list.Add("<ch_Logon>");
        list.Add(info.userName);
        // The password is lower-cased before hashing, so "Abc" and "abc" give the same
        // 32-character hex digest.
        string mD5StdHex32Str = MD5.getMD5StdHex32Str(info.password.ToLower());
        list.Add(mD5StdHex32Str);
        list.Add(TOnlineGameInfos.instance().clientVersion);
        list.Add(TOnlineGameInfos.instance().gameSign);
        list.Add(OsImport.getDeviceInfos());
        list.Add(TOnlineGameInfos.instance().clientDressConfigVersion.ToString());
        return list;
    }

    /// <summary>
    /// Fields are read by fixed index, and index 7 is skipped. A non-numeric field makes int.Parse
    /// or long.Parse throw, and the server is not added. The server name is reused as its ID.
    /// </summary>
    protected override void didReceiveServerInfoMsg(List<string> strList, long receivedTimeTicks)
    {
        TextLog.writeLine(TLogType.ltLog, "didReceiveServerInfoMsg:" + strList.Count.ToString());
        TGameServerBase tGameServerBase = new TGameServerBase();
        tGameServerBase.reset();
        tGameServerBase.m_ServerName = strList[1];
        tGameServerBase.m_HostName = strList[2];
        tGameServerBase.m_Port = int.Parse(strList[3]);
        tGameServerBase.m_Multiple = ulong.Parse(strList[4]);
        tGameServerBase.m_MaxPerson = int.Parse(strList[5]);
        tGameServerBase.m_CurPerson = int.Parse(strList[6]);
        tGameServerBase.m_LeastMoney = long.Parse(strList[8]);
        tGameServerBase.m_ServerId = tGameServerBase.m_ServerName;
        tGameServerBase.m_MoneyType = TMoneyType.mtChip;
        this.m_CommDataBase.addServer(tGameServerBase);
    }

    public override void analyzePlayerBaseInfo(ref TCharacterBase chr, List<string> strList)
    {
        // Resetting first means any field the message does not carry goes back to its default.
        // Indexes 4–8 and 12 are not read.
        chr.reset();
        chr.m_Name = strList[1];
        chr.m_Chip = long.Parse(strList[2]);
        chr.m_Sex = (TSex)int.Parse(strList[3]);
        chr.m_Grade.curExp = ulong.Parse(strList[9]);
        chr.m_Grade.upgradeExp = ulong.Parse(strList[10]);
        chr.m_Grade.grade = int.Parse(strList[11]);
        // Count > 14 means index 14 exists. Shorter messages leave the region as reset set it.
        if (strList.Count > 14)
        {
            chr.m_Region.regionID = strList[13];
            chr.m_Region.regionName = strList[14];
        }
    }

    protected override void didReceiveDressExpired(List<string> strList, long receivedTimeTicks)
    {
        TDressExpiredMessage tDressExpiredMessage = CommBase.parseDressExpiredMessage(strList);
        this.m_CommDataBase.m_DressExpiredMessage = tDressExpiredMessage;
        TAvatarType avatar = this.m_CommDataBase.m_Character.m_Avatar;
        avatar.setAvatarItemByCategory(tDressExpiredMessage.avatarItem.type, tDressExpiredMessage.avatarItem);
        // The delegate must implement IEntranceCommDelegate. Otherwise the as-cast yields null and
        // the call throws.
        if (this.m_DelegateBase != null)
        {
            (this.m_DelegateBase as IEntranceCommDelegate).didReceiveDressExpired(tDressExpiredMessage);
        }
    }

    protected override void didReceiveAvatarEnd(List<string> strList, long receivedTimeTicks)
    {
        // Passes true for isCompletion, because this message ends the avatar data.
        if (this.m_DelegateBase != null)
        {
            (this.m_DelegateBase as IEntranceCommDelegate).updateAvatarInfos(this.m_CommDataBase.m_Character, true);
        }
    }
}
