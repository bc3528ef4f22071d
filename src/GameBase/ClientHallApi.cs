/*
 * Holds the client-side data for a card-game hall: chat entries, queue and joined-room state,
 * characters, game servers and rooms. Each of these has reset or assign methods that restore
 * defaults or copy fields from another instance. Small list wrappers keep characters unique by
 * name, and their bounds-checked lookups return a default or null instead of throwing.
 * HallClientMsgFormat builds outgoing hall messages as string lists that start with a tag, and
 * TScripCardCommonFunction parses card numbers from such lists or from delimited strings.
 * HjPadBinding runs three coroutines that authenticate and then post, and per-key section ids make
 * sure only the newest request of each kind reports to its delegate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ScripCardType;

// ==================== GameBase/serverTypes.cs ====================
namespace GameBase {

    /// <summary>
    /// One chat entry as a value type. Copying it or reading it out of a list gives an independent
    /// copy, so changing the copy never changes the stored entry.
    /// </summary>
    public struct TChatInfo
    {
        public string           m_SrcName;
        public string           m_DestName;
        public string           m_Content;
        public int              m_SrcSeatIndex;
        public TChatType        m_Type;
        public long             m_ReceivedTimeTicks;
        /// <summary>
        /// A seat index of -1 marks no seat, and ctCommon is the same default that intToChatType
        /// falls back to.
        /// </summary>
        public void reset()
        {
            m_SrcName = string.Empty;
            m_DestName = string.Empty;
            m_Content = string.Empty;
            m_SrcSeatIndex = -1;
            m_Type = TChatType.ctCommon;
            m_ReceivedTimeTicks = 0;
        }        

        /// <summary>
        /// Copies field by field, which for a struct matches plain assignment; the strings are
        /// shared references, and that is harmless because strings are immutable.
        /// </summary>
        public void assgin(TChatInfo src)
        {
            m_SrcName = src.m_SrcName;
            m_DestName = src.m_DestName;
            m_Content = src.m_Content;
            m_SrcSeatIndex = src.m_SrcSeatIndex;
            m_Type = src.m_Type;
            m_ReceivedTimeTicks = src.m_ReceivedTimeTicks;
        }
        /// <summary>
        /// 1 gives ctSystem and 2 gives ctConsortia; every other value, including 0 and negatives,
        /// gives ctCommon.
        /// </summary>
        public static TChatType intToChatType(int idx)
        {
            switch (idx)
            {
                case 1 :
                    return TChatType.ctSystem;
                case 2:
                    return TChatType.ctConsortia;
            }

            return TChatType.ctCommon;
        }
    }

    public struct TGuideMessage
    {
        public TGuideMessageType type;
        public string message;
        public string targetSceneId;
        public void reset()
        {
            message = string.Empty;
            targetSceneId = string.Empty;
            type = TGuideMessageType.gmNone;
        }
    }

    public struct TQueueInfo
    {
        public bool selfIsQueue;
        public bool isMatchCompletion;
        public void reset()
        {
            selfIsQueue = false;
            isMatchCompletion = false;
        }
    }

    /// <summary>
    /// A seatIdx of -1 after reset means no seat is held.
    /// </summary>
    public struct TJoinedGameRoomInfo
    {
        public string   roomName;
        public int      seatIdx;
        public bool     gameStarted;
        public void reset()
        {
            roomName = string.Empty;
            seatIdx = -1;
            gameStarted = false;
        }
    }

    public struct TRegion
    {
        public string regionID;
        public string regionName;

        public void reset()
        {
            regionID = string.Empty;
            regionName = string.Empty;
        }
    }

    public struct TConsortiaInfo
    {
        public string Name;
        public int    Level;
        public long   Prestige;

        public void reset()
        {
            Name = string.Empty;
            Level = 0;
            Prestige = 0;
        }
    }


    /// <summary>
    /// Chat log that only grows: add returns the new entry's index, and the class itself removes
    /// entries only through clear.
    /// </summary>
    public class TChatInfoList
    {
        public List<TChatInfo> m_InfoList = new List<TChatInfo>();

        public TChatInfoList() { }
        public int add(TChatInfo info)
        {
            m_InfoList.Add(info);
            return m_InfoList.Count - 1;
        }
        public void clear()
        {
            m_InfoList.Clear();
        }

        /// <summary>
        /// Out-of-range reads never throw and return a reset entry instead (empty strings, seat -1,
        /// ctCommon). Check count when a miss must be told apart from a stored blank entry.
        /// </summary>
        public TChatInfo this[int index]
        {
            get
            {
                TChatInfo outInfo = new TChatInfo();
                outInfo.reset();

                if (index >= 0 && index < count)
                {
                    outInfo = m_InfoList[index];
                }
                return outInfo;
            }
        }

        /// <summary>
        /// Fills a new list with AddRange; because TChatInfo is a struct, each element is copied by
        /// value, so callers can change or reorder the result without touching m_InfoList.
        /// </summary>
        public List<TChatInfo> deepCopyInfos
        {
            get
            {
                List<TChatInfo> destInfos = new List<TChatInfo>();

                destInfos.AddRange(m_InfoList);

                return destInfos;
            }
        }
        public int count
        {
            get
            {
                return m_InfoList.Count;
            }
        }
    }

    /// <summary>
    /// A player's identity and balances. m_Avatar is created once with the object and is then
    /// refilled in place by assign and reset rather than replaced.
    /// </summary>
    public class TCharacterBase
    {
        public string               m_Name;
        public TSex                 m_Sex;    /* 性别 */
        public long                 m_Gold;         /* 当前金币数 */
        public long                 m_Coins;        /* 当前的游戏币数<分值> */
        public long                 m_Chip;         /* 戳戳积分数 */
        public TAvatarType          m_Avatar = new TAvatarType();       /* 角色的形象 */
        public TGrade               m_Grade;
        public TRegion              m_Region;
        public TConsortiaInfo       m_Consortia;    /* 公会信息 */

        public TCharacterBase() { }
        /// <summary>
        /// Self-assignment is skipped because reset would wipe the fields before they could be
        /// copied. A null source leaves this object reset. The avatar is copied through its own
        /// assign, while m_Region and m_Consortia are structs and are copied by value.
        /// </summary>
        public virtual void assign(TCharacterBase src)
        {
            if (src != this)
            {
                reset();

                if (src != null)
                {
                    m_Name           = src.m_Name;
                    m_Sex            = src.m_Sex;
                    m_Gold           = src.m_Gold;
                    m_Coins          = src.m_Coins;
                    m_Chip           = src.m_Chip;
                    m_Avatar.assign(src.m_Avatar);
                    m_Grade          = src.m_Grade;
                    m_Region         = src.m_Region;
                    m_Consortia      = src.m_Consortia;
                }
            }
        }

        /// <summary>
        /// Adds a signed delta to m_Chip only; gold and coins stay unchanged. For example, calling
        /// with 500 and then -200 leaves m_Chip 300 higher.
        /// </summary>
        public void updateMoney(long money)
        {
            m_Chip += money;
        }

        public virtual TCharacterBase deepCopy()
        {
            return this;
        }

        /// <summary>
        /// Sex defaults to sxFemale. The avatar is cleared in place, so the instance made at
        /// construction is kept.
        /// </summary>
        public virtual void reset()
        {
            m_Gold              = 0;
            m_Name              = string.Empty;
            m_Sex               = TSex.sxFemale;
            m_Coins             = 0;
            m_Chip              = 0;
            m_Avatar.clear();
            m_Grade.reset();
            m_Region.reset();
            m_Consortia.reset();
        }
    }

    /// <summary>
    /// Characters keyed by name through a linear search. add keeps names unique by updating an
    /// existing entry in place, while forceAdd appends without that check.
    /// </summary>
    public class TCharacterList
    {
        public List<TCharacterBase> m_List = new List<TCharacterBase>();

        public TCharacterList() { }

        public void clear()
        {
            m_List.Clear();
        }

        public TCharacterBase findByName(string userName)
        {
            int idx = indexOf(userName);
            if (idx != -1)
            {
                return m_List[idx];
            }
            return null;
        }

        /// <summary>
        /// Scans in order, skips null slots and returns the first index whose name matches by
        /// SysImport.strIsEqual, or -1 when none does; findByName and deleteUserByName both rely on
        /// this rule.
        /// </summary>
        public int indexOf(string userName)
        {
            for (int i = 0; i < count; ++i)
            {
                TCharacterBase uinfo = m_List[i];
                if (uinfo != null && SysImport.strIsEqual(uinfo.m_Name, userName))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// When the name already exists, the stored object is overwritten through assign and the
        /// passed object is not kept. For example, adding a second "A" to [A, B] returns 0 and
        /// count stays 2.
        /// </summary>
        public int add(TCharacterBase userBase)
        {
            if (userBase != null)
            {
                int idx = indexOf(userBase.m_Name);
                if (idx != -1)
                {
                    this[idx].assign(userBase);
                    return idx;
                }
                else
                {
                    return forceAdd(userBase);
                }
            }
            return -1; // -1 表示操作失败
        }

        /// <summary>
        /// No duplicate check, so two entries can share a name; indexOf, findByName and add then
        /// only ever reach the first of them.
        /// </summary>
        public int forceAdd(TCharacterBase userBase)
        {
            if (userBase != null)
            {
                m_List.Add(userBase);
                return m_List.Count - 1;
            }
            return -1; // -1 表示操作失败
        }

        /// <summary>
        /// Removes only the first match. Later entries shift down by one, so indexes taken earlier
        /// may afterwards point at other characters.
        /// </summary>
        public bool deleteUserByName(string userName)
        {
            int idx = indexOf(userName);
            if (idx != -1)
            {
                m_List.RemoveAt(idx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An index outside 0..count-1 returns null rather than throwing.
        /// </summary>
        public TCharacterBase this[int index]
        {
            get
            {
                if (index >= 0 && index < count)
                {
                    return m_List[index];
                }
                return null;
            }
        }

        public int count
        {
            get
            {
                return m_List.Count;
            }
        }

        /// <summary>
        /// Builds a new list from each element's deepCopy result, so adding to or removing from the
        /// returned list leaves m_List unchanged.
        /// </summary>
        public List<TCharacterBase> deepCopyCharacters
        {
            get
            {
                List<TCharacterBase> destBases = new List<TCharacterBase>();
                for (int i = 0; i < m_List.Count; ++i)
                {
                    TCharacterBase uinfo = m_List[i];
                    destBases.Add(uinfo.deepCopy());
                }
                return destBases;
            }
        }
    }


    /// <summary>
    /// Description of one game server entry. A new object starts with m_MaxPerson 1 and m_CurPerson
    /// 0, and reset puts the state back to gstLock.
    /// </summary>
    public class TGameServerBase
    {
        public string           m_HostName;
        public string           m_ServerName;
        public int              m_Port;
        public int              m_Tax = 0;          /* 税收 */
        public ulong            m_Multiple;          /* 底分数 */
        public long             m_LeastMoney;       /* 最低进入标准 */
        public int              m_LeastLevel = 0;       /* 最低进入标准 */
        public TMoneyType       m_MoneyType;        /* 货币类型 */
        public TGameServerState m_State;            /* 房间的状态 */
        public TServerType      m_ServerType;       /* 类型 */
        public string           m_ServerId;         /* 大厅服务器的 ＩＤ，用于推断出上一个是那个大厅服务器的。*/
        public int              m_MaxPerson = 1;       /* 最大人数 */
	    public int              m_CurPerson = 0;   /* 当前人数 */
        

        public TGameServerBase() { }
        /// <summary>
        /// Same pattern as the character assign: skip self, reset, then copy every field when the
        /// source is not null.
        /// </summary>
        public virtual void assign(TGameServerBase src) 
        {
            if (src != this)
            {
                reset();
                if (src != null)
                {
                    m_HostName  = src.m_HostName;
                    m_ServerName= src.m_ServerName;
                    m_Port      = src.m_Port;
                    m_Multiple   = src.m_Multiple;        
                    m_LeastMoney = src.m_LeastMoney;       
                    m_LeastLevel = src.m_LeastLevel;       
                    m_Tax        = src.m_Tax;
                    m_MoneyType  = src.m_MoneyType;        
                    m_State      = src.m_State;            
                    m_ServerType = src.m_ServerType;       
                    m_ServerId   = src.m_ServerId;
                    m_MaxPerson  = src.m_MaxPerson;
                    m_CurPerson  = src.m_CurPerson;
                }
            }
        }

        /// <summary>
        /// Always constructs a TGameServerBase and fills it through assign, so a subclass that
        /// wants its own type back overrides this.
        /// </summary>
        public virtual TGameServerBase deepCopy() 
        {
            TGameServerBase copyObj = new TGameServerBase();
            copyObj.assign(this);
            return copyObj;
        }

        /// <summary>
        /// m_Tax, m_LeastLevel, m_MaxPerson and m_CurPerson get the same values as their field
        /// initializers, so a new object and a reset one agree on them.
        /// </summary>
        public virtual void  reset()
        {
            m_HostName = string.Empty;
            m_ServerName = string.Empty;
            m_Port = 0;
            m_Tax = 0;
            m_Multiple = 0;
            m_LeastMoney = 0;
            m_LeastLevel = 0;
            m_MoneyType = TMoneyType.mtNone;
            m_State = TGameServerState.gstLock;
            m_ServerType = TServerType.stGameSvr;
            m_ServerId = string.Empty;
            m_MaxPerson = 1;
            m_CurPerson = 0;


        }
    }

    /// <summary>
    /// Room name, started flag and player count; TCreateProc is a delegate type for a factory that
    /// returns a room.
    /// </summary>
    public class TGameRoomBase
    {
        public delegate TGameRoomBase TCreateProc();
        public string   m_RoomName;     /* 房间名字 */
        public bool     m_GameStarted = false;  /* 游戏是否开始 */
        public int      m_PlayerCount = 0;      /* 玩家数量 */

        public TGameRoomBase() { }

        public void clear()
        {
            m_RoomName = string.Empty;
            m_GameStarted = false;
            m_PlayerCount = 0;
        }

        /// <summary>
        /// Skips self-assignment, clears, then copies all three fields when the source is not null;
        /// a null source leaves the room cleared.
        /// </summary>
        public virtual void assign(TGameRoomBase src) 
        {
            if (src != this)
            {
                clear();

                if (src != null)
                {
                    m_RoomName = src.m_RoomName;
                    m_GameStarted = src.m_GameStarted;
                    m_PlayerCount = src.m_PlayerCount;
                }
            }
        }

        /// <summary>
        /// Always builds a TGameRoomBase through assign, so subclass fields are only copied by an
        /// override.
        /// </summary>
        public virtual TGameRoomBase deepCopy() 
        {
            TGameRoomBase copyObj = new TGameRoomBase();
            copyObj.assign(this);
            return copyObj;
        }
    }

    /// <summary>
    /// User-facing text. Entries holding {0} or {1} are composite-format templates for
    /// string.Format; csRegSuccHint also wraps the {0} argument in a rich-text color tag.
    /// </summary>
    public class GameMsgBase
    {
        public GameMsgBase()
        {
        }

        public static readonly string csLogin = "正在登录中，请稍候...";
        public static readonly string csUnregisterErr = "登录失败，您的输入的帐号还未注册。";
        public static readonly string csMustResetPassword = "登录失败，您必须重置当前密码。";

        public static readonly string csTimeOut = "连接超时，请重试。";
        //20110901 游戏房间更换比赛提示
        public static readonly string csChangeRoomDesc = "轮回旋转,您的对手更换！您从原来的{0}房间转换到了现在的{1}房间。";

        public static readonly string csUnknownError = "未知的错误。";

        public static readonly string csSSOLoginError = "用户验证错误，请检查您的网络信号是否正常。";
        public static readonly string csOSImportLaunchFail = "启动程序异常，请检查程序是否已正确安装。";

        public static readonly string csRegEmptyUser = "用户名不能为空。";
        public static readonly string csRegEmptyPassword = "密码不能为空。";
        public static readonly string csRegRefreshCodeError = "无法获取验证码。";
        public static readonly string csRegInvalidPassword = "密码必须为6-12位英文字母+数字组合。";
        public static readonly string csRegNotMatchPasswords = "输入的密码和确认密码不一致。";
        public static readonly string csRegInvalidCode = "验证码不正确。";
        public static readonly string csRegEmptyRealName = "真实姓名不能为空。";
        public static readonly string csRegEmptyIdentifer = "身份证不能为空。";

        public static readonly string csRegHintUserName = "少于5个汉字/10个英文";
        public static readonly string csRegHintPassword = "6-12位英文字母+数字组合";
        public static readonly string csRegHintConfirmPassword = "再次输入上列自定义密码";
        public static readonly string csRegHintRealName = "少于5个汉字";
        public static readonly string csRegHintIdentifer = "18周岁以下无法注册成功";

        public static readonly string csRegHintAgreement = "请接受服务条款。";
        public static readonly string csRegSuccHint = "<color=#fbee19>{0}</color>, 恭喜您已成功注册星河帐号！\n您现在可以体验星河游戏，开始高手成长的第一战。\n加油！";

        public static readonly string csMapMultiple = "难度：{0}";
        public static readonly string csMapLimit = "悟性要求：{0}";

        public static readonly string csCreateAvatar = "正在保存您的形象信息，请稍候...";
        public static readonly string csTax = "每人消耗：{0}";

        /// <summary>
        /// Values below 10000 are printed as they are, negatives included. Exact multiples of 10000
        /// show the whole count of ten-thousands followed by the unit, e.g. 30000 gives 3 and the
        /// unit.
        /// </summary>
        static public string FormatMoney(long money)
        {
            //分析原来的algernon.c中的ShowAccList函数，是如果大于10000 就显示为XXX.XX万
            int temp = 10000;
            string unit = "万";
            if (money < temp)
            {
                return money.ToString();
            }

            // The remainder decides between the whole-number form and the two-decimal form.
            long mod = money % temp;
            if (mod == 0)
            {
                return (money / temp).ToString() + unit;
            }
            else
            {
                // Divides as a double and formats with two decimals, rounding: 25000 gives 2.50
                // and 12345 gives 1.23, each followed by the unit. The decimal mark follows the
                // current culture.
                double du = (double)money / ((double)temp);
                return du.ToString("0.00") + unit;
            }
        }
    }

    
}

// ==================== ShiBieKaPaiBiao/ScripCardGameInterface.cs ====================
namespace GameBase {
    /// <summary>
    /// Each format method returns a new list whose first string is a message tag, followed by
    /// arguments in a fixed order. The constants are those tags, so sender and receiver must agree
    /// on the order.
    /// </summary>
    public class HallClientMsgFormat
    {
        public const string ch_TestConnectionAlive = "<ch_Living>"; // 每隔 xx 秒发送一个验证消息
        public const string ch_RequireChat = "<ch_Chat>";
        public const string ch_RequireAutoJoinRoom = "<ch_Auto_Join> ";
        public const string ch_RequireQueueJoinRoom = "<ch_Queue>";
        public const string ch_TestDelay = "<c_Delay>";
        public const string ch_CompleteScenesAnimation = "<ch_Scene_Finish>";

        public static List<string>  formatTestConnectionAlive()
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_TestConnectionAlive);
            return outFmts;
        }
        
        /// <summary>
        /// Order: tag, user name, password hash, client version, game sign, device info, then a
        /// trailing 0. The password is lower-cased before MD5.getMD5StdHex32Str, so the hash
        /// ignores letter case in the password.
        /// </summary>
        public static List<string> formatLoginInfos(TLoginInfo info)
        {
            List<string> outFmts = new List<string>();
            outFmts.Add("<ch_Logon>");
            outFmts.Add(info.userName);
            string passMd5 = MD5.getMD5StdHex32Str(info.password.ToLower());

            outFmts.Add(passMd5);
            // Version and sign come from the TOnlineGameInfos instance, so it must be set up
            // before a login message is built.
            outFmts.Add(TOnlineGameInfos.instance().clientVersion);
            outFmts.Add(TOnlineGameInfos.instance().gameSign);
            outFmts.Add(OsImport.getDeviceInfos());
            outFmts.Add(0.ToString());

            return outFmts;
        }

        /// <summary>
        /// Tag, target user, then the chat text passed unchanged.
        /// </summary>
        public static List<string> formatRequireChat(string destUser, string chatContent)
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_RequireChat);
            outFmts.Add(destUser);
            outFmts.Add(chatContent);
            return outFmts;
        }

        public static List<string> formatRequireAutoJoinRoom()
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_RequireAutoJoinRoom);
            return outFmts;
        }

        /// <summary>
        /// The flag is sent as the string of the integer SysImport.boolToInt returns for it.
        /// </summary>
        public static List<string> formatRequireQueueJoinRoom(bool isQuque)
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_RequireQueueJoinRoom);
            outFmts.Add(SysImport.boolToInt(isQuque).ToString());
            return outFmts;
        }

        public static List<string> formatTestDelay()
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_TestDelay);
            return outFmts;
        }

        public static List<string> formatCompleteScenesAnimation()
        {
            List<string> outFmts = new List<string>();
            outFmts.Add(ch_CompleteScenesAnimation);
            return outFmts;
        }
    }
}

// ==================== ShiBieKaPaiBiao/TParser.cs ====================
namespace ScripCardType
{
    /// <summary>
    /// csDaCardIndex is derived from the others: csHuaCount 10 plus csXiaoCardIndex 1 gives 11.
    /// csEatTypeTreeCount is a const and, unlike the static readonly fields, can appear in switch
    /// labels and other constant expressions.
    /// </summary>
    public class TScripCardConst
    {
        public static readonly int csHuaCount = 10;
        public static readonly int csDistance = 40;
        public const int csEatTypeTreeCount = 43;//28+15

        public static readonly int csEatTypeEnumCount = 6;
        public static readonly int csIndexBack = 0;
        public static readonly int csXiaoCardIndex = 1;
        public static readonly int csDaCardIndex = csHuaCount + csXiaoCardIndex;
    }

    public class TScripCardCommonFunction
    {
        //字符串转换为TScripCardNo
        public static TScripCardNo[] StrListToScripCardNos(List<string> strList, int startIndex)
        {
            // Parses the entries from startIndex to the end, so a message list can skip its
            // leading tag by passing 1. For example, ["<tag>","3","15"] with startIndex 1 gives
            // two cards, 3 and 15. An empty range or a negative start returns an empty array.
            // int.Parse throws on a non-numeric entry, and the cast to TScripCardNo accepts any
            // integer.
            int size = strList.Count - startIndex;
            if ((size > 0) && (startIndex >= 0))
            {
                TScripCardNo[] scripCardNos = new TScripCardNo[size];
                for (int i = startIndex; i < strList.Count; i++)
                {
                    scripCardNos[i - startIndex] = (TScripCardNo)int.Parse(strList[i]);
                }
                return scripCardNos;
            }
            
            return new TScripCardNo[0];
        }

        //字符串转换为TScripCardNo
        public static TScripCardNo[] StrToScripCardNos(string str,string separator)
        {
            // Splits on the whole separator string and keeps empty pieces
            // (StringSplitOptions.None). For example, "3|15" with "|" gives 3 and 15, while a
            // doubled separator or an empty input produces an empty piece that int.Parse rejects
            // with an exception.
            string[] strList = str.Split(new String[] { separator }, StringSplitOptions.None);

            if (strList.Length > 0)
            {
                TScripCardNo[] scripCardNos = new TScripCardNo[strList.Length];
                for (int i = 0; i < strList.Length; i++)
                {
                    scripCardNos[i] = (TScripCardNo)int.Parse(strList[i]);
                }
                return scripCardNos;
            }
            return new TScripCardNo[0];
        }
    }
}

// ==================== GameBase.HJPad/HjPad.cs ====================
namespace GameBase.HJPad 
{
    /// <summary>
    /// Result of the binding-state request, filled from the response JSON by GenericResult parsing;
    /// bindingDesc and cancelDesc default to empty strings rather than null.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TBindingStateInfo
    {
        public TBindingState    state;
        public string           bindingDesc = string.Empty;
        public string           cancelDesc = string.Empty;
    }


    /// <summary>
    /// MonoBehaviour that runs binding requests as coroutines and reports each result to
    /// BindingDelegate. Each string constant is both the request name posted to BindingUrl and the
    /// SectionMap key for that kind of request.
    /// </summary>
    public class HjPadBinding : MonoBehaviour 
    {
        const string csBindingState = "bind-status";
        const string csBind = "bind";
        const string csRefreshBindingInfo = "binding-info";

        public string BindingUrl = string.Empty;

        /// <summary>
        /// Latest section id for each request kind; a running coroutine compares its own id against
        /// this to find out whether a newer request of the same kind has started.
        /// </summary>
        Dictionary<string, int> SectionMap = new Dictionary<string, int>();
        private IBindingDelegate bindingDelegate = null;
        /// <summary>
        /// Static, so ids are unique across every instance in the process, not only within one
        /// component.
        /// </summary>
        private static int g_SectionId = 0;

        /// <summary>
        /// Takes the next id and stores it under key, replacing the previous one; the replaced
        /// request's coroutine then fails its id check and reports nothing.
        /// </summary>
        private int CreateSection(string key)
        {
            SectionMap[key] = SectionID;
            return SectionMap[key];
        }

        /// <summary>
        /// Post-increment returns the current value and then advances it, so ids come out as 0, 1,
        /// 2 and so on.
        /// </summary>
        private static int SectionID
        {
            get 
            {
                return g_SectionId ++;    
            }
        }
        /// <summary>
        /// Returns -1 when no request of this kind has begun; ids start at 0, so -1 never matches a
        /// real section.
        /// </summary>
        private int GetSectionId(string key)
        {
            if (SectionMap.ContainsKey(key))
            {
                return SectionMap[key];
            }
            return -1;
        }

        /// <summary>
        /// Coroutine for a binding-info refresh. It posts only when the user is authenticated and
        /// this is still the newest binding-info section, and it calls the delegate only if the
        /// section is still current at the end. A superseded call therefore ends without a
        /// callback.
        /// </summary>
        private System.Collections.IEnumerator DoRefreshBindingInfo(
            string ssoUrl, int sectionID, string userName, string password, string deviceId)
        {
            string errorString = string.Empty;
            bool isValid = false;
            TBindingInfo bindingInfo = null;
            // The nested StartCoroutine makes this coroutine resume only after authentication has
            // finished.
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            // Checking the section here avoids posting for a request that was replaced during
            // authentication; such a request takes the else branch.
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csRefreshBindingInfo))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(BindingUrl, VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, BindingUrl);
                // Posts the request name with the user name and device id; the URL carries the
                // token VerifyUser holds for this user.
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csRefreshBindingInfo, new object[] { userName, deviceId }, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult = false;
                    // ParseGenericJson fills errorString by ref and reports success through
                    // isResult. isValid needs both that success and a non-null object.
                    bindingInfo = GenericResult<TBindingInfo, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
                    isValid = (isResult && bindingInfo != null);
                }
                else
                {
                    errorString = www.error;
                }
                // The WWW is disposed after every request that was sent, whether it failed or
                // succeeded.
                www.Dispose();
                www = null;
            }
            else 
            {
                errorString = GameMsgBase.csSSOLoginError;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            // Checked again after the network wait, because a newer call may have replaced the
            // section while the response was pending.
            if (sectionID == GetSectionId(csRefreshBindingInfo) && bindingDelegate != null)
            {
                bindingDelegate.didReceiveBindingInfo(userName, password, isValid, bindingInfo, errorString);
            }
        }

        /// <summary>
        /// Same flow as DoRefreshBindingInfo under the csBind section. The parsed value is an int
        /// returned as returnMoney, which stays 0 if the request is not sent or returns an error;
        /// bindingSucc follows isResult alone.
        /// </summary>
        private System.Collections.IEnumerator DoBinding(string ssoUrl, int sectionID, string userName, string password, string deviceId)
        {
            string errorString = string.Empty;
            bool bindingSucc = false;
            int returnMoney = 0;
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csBind))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(BindingUrl, VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, BindingUrl);
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csBind, new object[] { userName, deviceId }, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult = false;
                    returnMoney = GenericResult<int, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
                    bindingSucc = isResult;
                }
                else
                {
                    errorString = www.error;
                }
                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            if (sectionID == GetSectionId(csBind) && bindingDelegate != null)
            {
                bindingDelegate.didReceiveBindingCompletion(userName, password, bindingSucc, returnMoney, errorString);
            }
        }

        /// <summary>
        /// Same flow under the csBindingState section. stateInfo stays null unless parsing reports
        /// success, so on failure the delegate gets null together with errorString.
        /// </summary>
        private System.Collections.IEnumerator DoRefreshBindingState(string ssoUrl, int sectionID, string userName, string password, string deviceId)
        {
            string errorString = string.Empty;
            TBindingStateInfo stateInfo = null;
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(ssoUrl, userName, password));
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == GetSectionId(csBindingState))
            {
                string url = GenericRequestUtil.GetGenericPostUrl(BindingUrl, VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, BindingUrl);
                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csBindingState, new object[] { userName, deviceId }, false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);
                    bool isResult = false; ;
                    TBindingStateInfo info = GenericResult<TBindingStateInfo, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
                    if (isResult)
                    {
                        stateInfo = info;
                    }
                }
                else
                {
                    errorString = www.error;
                }
                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            if (sectionID == GetSectionId(csBindingState) && bindingDelegate != null)
            {
                bindingDelegate.didReceiveBindingState(userName, password, stateInfo, errorString);
            }
        }

        /// <summary>
        /// Receives all three result callbacks; while it is null, errors are still logged but no
        /// result is delivered.
        /// </summary>
        public IBindingDelegate BindingDelegate
        {
            set 
            {
                bindingDelegate = value;
            }
            get
            {
                return bindingDelegate;
            }
        }

        /// <summary>
        /// The section is created before the coroutine starts so that the coroutine captures the
        /// new id. CorrectSSOLoginInfo adjusts the credentials through ref before they are passed
        /// on.
        /// </summary>
        public void RefreshBindingState(string ssoUrl, string userName, string password, string deviceId)
        {
            int sectionID = CreateSection(csBindingState);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine(DoRefreshBindingState(ssoUrl, sectionID, userName, password, deviceId));
        }
        /// <summary>
        /// Advances the binding-state section without sending anything, so a pending state refresh
        /// stops matching and never calls didReceiveBindingState.
        /// </summary>
        public void IgnoreBindingState()
        {
            CreateSection(csBindingState);
        }
        /// <summary>
        /// Each call replaces any earlier Bind still in flight, so only the newest one calls
        /// didReceiveBindingCompletion.
        /// </summary>
        public void Bind(string ssoUrl, string userName, string password, string deviceId)
        {
            int sectionID = CreateSection(csBind);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine(DoBinding(ssoUrl, sectionID, userName, password, deviceId));
        }

        /// <summary>
        /// As with Bind, only the newest binding-info request reaches didReceiveBindingInfo.
        /// </summary>
        public void RefreshBindingInfo(string ssoUrl, string userName, string password, string deviceId)
        {
            int sectionID = CreateSection(csRefreshBindingInfo);
            GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref password);
            StartCoroutine(DoRefreshBindingInfo(ssoUrl, sectionID, userName, password, deviceId));
        }
    }
}
