/*
 * Static parsers turn one server message, already split into a list of strings, into a typed
 * record, and GameMsgType holds the tag strings that name each message. Every parser skips the
 * first two entries and reads fields by fixed position from index 2 on. A message shorter than the
 * highest index its parser reads throws on list indexing. Numbers go through int.Parse and enum
 * casts with no range check, so a non-numeric field throws FormatException and an out-of-range
 * number becomes an undefined enum value. Flags are true only when the field equals "1".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScripCardType;
using GameBase;

namespace GameModel
{
    #region Protocol

    ///////////////////////////////////////////////////////////////////////////
    public class ParseRoomProtocol
    {
        #region Handcard

        /// <summary>
        /// Layout is seat at index 2, then the card list handed to StrListToScripCardNos together
        /// with start index 3, so everything after the seat belongs to the cards.
        /// </summary>
        public static TDealCard ParseDealCard(List<string> strList)
        {
            return new TDealCard
                {
                    SeatIndex = int.Parse(strList[2]),
                    CardNos = TScripCardCommonFunction.StrListToScripCardNos(strList, 3)
                };
        }

        public static TDealCardLast ParseDealCardLast(List<string> strList)
        {
            return new TDealCardLast
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3])
            };
        }

        public static TKanCard ParseKanCard(List<string> strList)
        {
            return new TKanCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3])
            };
        }

        /// <summary>
        /// Turns a hex string into one list of TEatType values per slot, with the set bits of each
        /// byte naming the eat types allowed for that slot.
        /// </summary>
        private static List<TEatType>[] HexStrToEatTypeTree(String eatStr)
        {
            // The array always has 43 slots. When eatStr is null or empty, every slot stays null
            // rather than an empty list, so readers must null-check each slot.
            var tree = new List<TEatType>[43];
            if (!string.IsNullOrEmpty(eatStr))
            {
                // Each slot takes two hex characters, so a non-empty string needs at least 86
                // characters or the character indexing throws.
                for (int i = 0; i < 43; i++)
                {
                    String tempHex = String.Format("{0}{1}", eatStr[i * 2], eatStr[i * 2 + 1]);
                    int tempInt = int.Parse(tempHex, System.Globalization.NumberStyles.HexNumber);
                    // The binary string has no leading zeros, and its last character is bit 0, so
                    // the loop below walks from the right.
                    string tempBinStr = System.Convert.ToString(tempInt, 2);
                    tree[i] = new List<TEatType>();
                    for (int j = tempBinStr.Length - 1; j >= 0; j--)
                    {
                        if (tempBinStr[j] == '1')
                        {
                            // The distance from the right end is the bit number. For "05": 5
                            // becomes "101". j=2 adds TEatType 0 and j=0 adds TEatType 2. For
                            // "00", Convert gives "0", so the slot becomes an empty list.
                            tree[i].Add((TEatType)(tempBinStr.Length - j-1));
                        }
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// Layout: seat, card, then the butt, win and eat flags at 4 to 6. The hex eat string is at
        /// 7, the action key at 8 and the cancel flag at 9, so the message needs at least ten
        /// entries.
        /// </summary>
        public static TSelectAction ParseSelectAction(List<string> strList)
        {
            return new TSelectAction
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                CanButt = SysImport.strIsEqualIgnoreCase("1", strList[4]),
                CanWin = SysImport.strIsEqualIgnoreCase("1", strList[5]),
                CanEat = SysImport.strIsEqualIgnoreCase("1", strList[6]),
                EatTypeTree = HexStrToEatTypeTree(strList[7]),
                ActionKey = int.Parse(strList[8]),
                CanCancel = SysImport.strIsEqualIgnoreCase("1", strList[9])
            };
        }

        public static TSelectActionCancel ParseSelectActionCancel(List<string> strList)
        {
            return new TSelectActionCancel
            {
                SeatIndex = int.Parse(strList[2])
            };
        }

        public static TSeizeCard ParseSeizeCard(List<string> strList)
        {
            return new TSeizeCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3])
            };
        }

        /// <summary>
        /// 添加额外信息
        /// </summary>
        /// <param name="strList"> protocol string list: ToSeatIndex(int), FromSeatIndex(int; int; ...), HuXiCount(int), Money(int),TableHuXiType(int) </param>
        /// <returns> struct TTableHuXi </returns>
        public static TTableHuXi ParseTableHuXi(List<string> strList)
        {
            // Unlike the other records, TTableHuXi is a class, so the result is a new heap object
            // that callers share by reference.
            TTableHuXi result = new TTableHuXi();
            // IsValid is set only here while parsing, so a freshly parsed settlement always starts
            // as valid.
            result.IsValid = true;
            result.ToSeatIndex = int.Parse(strList[2]);
            // The source seats come as one ';'-separated field. For "1;3" the result is [1, 3]. An
            // empty field or a trailing ';' yields an empty piece, which int.Parse rejects with a
            // FormatException.
            result.FromSeatIndex = Array.ConvertAll(strList[3].Split(';'), s => int.Parse(s));
            result.HuXiCount = int.Parse(strList[4]);
            result.Money = int.Parse(strList[5]);
            result.TableHuXiType = (TTableHuXiType)int.Parse(strList[6]);
            return result;
        }

        public static TBaKuai ParseBaKuai(List<string> strList)
        {
            return new TBaKuai
            {
                SeatIndex = int.Parse(strList[2]),
                IsBaKuai = SysImport.strIsEqualIgnoreCase("1", strList[3])
            };
        }

        public static TWeiCard ParseWeiCard(List<string> strList)
        {
            return new TWeiCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                IsChouWei = SysImport.strIsEqualIgnoreCase("1", strList[4])
            };
        }

        public static TPaoCard ParsePaoCard(List<string> strList)
        {
            return new TPaoCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                PaoType = (TPaoType)int.Parse(strList[4])
            };
        }

        public static TTiCard ParseTiCard(List<string> strList)
        {
            return new TTiCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                TiType = (TTiType)int.Parse(strList[4])
            };
        }

        /// <summary>
        /// Needs only the seat and the card, so any extra entries in the message are ignored.
        /// </summary>
        public static TBuZhang ParseBuZhang(List<string> strList)
        {
            //Index+CardNo
            return new TBuZhang
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3])
            };
        }

        public static TDaCard ParseDaCard(List<string> strList)
        {
            return new TDaCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                IsHandCard = SysImport.strIsEqualIgnoreCase("1", strList[4])
            };
        }

        public static TEatCard ParseEatCard(List<string> strList)
        {
            TEatCard result = new TEatCard();
            result.SeatIndex = int.Parse(strList[2]);
            result.CardNo = (TScripCardNo)int.Parse(strList[3]);
            // Every entry from index 4 to the end is one eat type. A message of exactly four
            // entries gives an empty array, not null.
            var count = strList.Count - 4;
            result.EatTypeTree = new TEatType[count];
            // The loop bound 4 + count equals strList.Count, so all trailing entries are consumed.
            // For six entries, indexes 4 and 5 land in slots 0 and 1.
            for (int i = 4; i < 4 + count; i++)
            {
                result.EatTypeTree[i - 4] = (TEatType)int.Parse(strList[i]);
            }
            return result;
        }

        public static TButtCard ParseButtCard(List<string> strList)
        {
            return new TButtCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                FromSeatIndex = int.Parse(strList[4])
            };
        }

        public static TWinCard ParseWinCard(List<string> strList)
        {
            // FanPaoSeatIndex is stored as sent. TWinCard treats it as self-draw when it equals
            // SeatIndex.
            return new TWinCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNo = (TScripCardNo)int.Parse(strList[3]),
                FanPaoSeatIndex = int.Parse(strList[4]),
                HuType = (THuType)int.Parse(strList[5])
            };
        }

        public static TWinNone ParseWinNone(List<string> strList)
        {
            return new TWinNone
            {
                Count = int.Parse(strList[2]),
                CanLeaveFree = SysImport.strIsEqualIgnoreCase("1", strList[3])
            };
        }

        public static TRunAway ParseRunAway(List<string> strList)
        {
            return new TRunAway
            {
                SeatIndex = int.Parse(strList[2]),
                IsOffLine = SysImport.strIsEqualIgnoreCase("1", strList[3])
            };
        }

        public static TReturn ParseReturn(List<string> strList)
        {
            return new TReturn
            {
                PlayerName = strList[2],
                SeatIndex = int.Parse(strList[3])
            };
        }

        public static THandCard ParseHandCard(List<string> strList)
        {
            var result = new THandCard();
            result.SeatIndex = int.Parse(strList[2]);
            // Here the hand arrives as one ';'-separated field at index 3, unlike the deal
            // messages, which spread cards over separate entries.
            result.CardNos = TScripCardCommonFunction.StrToScripCardNos(strList[3], ";");
            // The winning card at index 4 is optional. When it is absent, WinCardNo keeps the
            // struct's default enum value.
            if (strList.Count >= 5)
            {
                result.WinCardNo = (TScripCardNo)int.Parse(strList[4]);
            }
            return result;
        }

        public static THandWeiCard ParseHandWeiCard(List<string> strList)
        {
            return new THandWeiCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNos = TScripCardCommonFunction.StrListToScripCardNos(strList, 3)
            };
        }

        public static THandTiCard ParseHandTiCard(List<string> strList)
        {
            return new THandTiCard
            {
                SeatIndex = int.Parse(strList[2]),
                CardNos = TScripCardCommonFunction.StrListToScripCardNos(strList, 3)
            };
        }

        #endregion

        /// <summary>
        /// Index 2 gives the number of seats, followed by one triple per seat: seat, seconds and
        /// bank flag. For count 2, the triples sit at 3–5 and 6–8.
        /// </summary>
        public static List<TCountDown> ParseCountDown(List<string> strList)
        {
            List<TCountDown> result = new List<TCountDown>();
            var count = int.Parse(strList[2]);
            for (int i = 0; i < count; i++)
            {
                TCountDown s = new TCountDown();
                s.SeatIndex = int.Parse(strList[3 + i * 3]);
                s.CountDown = int.Parse(strList[3 + i * 3 + 1]);
                // This flag is compared numerically, unlike the string compares elsewhere, so "01"
                // also counts as true.
                s.IsBankTime = int.Parse(strList[3 + i * 3 + 2]) == 1;
                result.Add(s);
            }
            return result;
        }

        /// <summary>
        /// Slices the list from startIndex into groups of itemCount entries. In each group, the
        /// first three entries are the ';'-separated cards, a type name and a hu-xi count.
        /// </summary>
        private static TSinglePaiXing[] PasrsePaiXing(List<string> strLis, int startIndex, int itemCount)
        {
            // Integer division drops a trailing partial group. With 11 entries, start 4 and group
            // size 3, (11-4)/3 gives 2 groups, and index 10 is ignored.
            var count = (strLis.Count - startIndex) / itemCount;
            // Both log calls run on every parse and write to the Unity console.
            Debug.Log("PasrsePaiXing:" + count);

            TSinglePaiXing[] result = new TSinglePaiXing[count];
            for (int i = 0; i < count; i++)
            {
                TSinglePaiXing t = new TSinglePaiXing();
                t.IsValid = true;
                t.CardNos = TScripCardCommonFunction.StrToScripCardNos(strLis[startIndex + i * itemCount], ";");
                Debug.Log("TScripCardCommonFunction:" + t.CardNos.Length);
                t.CardTypeName = strLis[startIndex + i * itemCount + 1];
                t.HuXiCount = int.Parse(strLis[startIndex + i * itemCount + 2]);
                result[i] = t;
            }
            return result;
        }

        public static TWinPaiXing ParseWinPaiXing(List<string> strList)
        {
            // The totals are at 2 and 3, and the groups of three start at 4, so a message with
            // only four entries gives an empty SinglePaiXing array.
            return new TWinPaiXing
            {
                HuXiTotalCount = int.Parse(strList[2]),
                TunCount = int.Parse(strList[3]),
                SinglePaiXing = PasrsePaiXing(strList, 4, 3)
            };
        }

        public static TFenDing ParseFenDing(List<string> strList)
        {
            // A plain equality check, so any value but "1", including " 1", means false.
            return new TFenDing
            {
                IsFenDing = strList[2] == "1",
                TunCount = int.Parse(strList[3])
            };
        }

        public static TWuFuAlarm ParseWuFuAlarm(List<string> strList)
        {
            return new TWuFuAlarm
            {
                SeatIndex = int.Parse(strList[2])
            };
        }

        public static TWinHuaYang ParseWinHuaYang(List<string> strList)
        {
            return new TWinHuaYang
            {
                WinSeatIndex = int.Parse(strList[2]),
                HuaYang = (THuaYang)int.Parse(strList[3])
            };
        }

        

    }
    #endregion
    #region TDealCardLast
    public struct TDealCardLast
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;

        /// <summary>
        /// Resets to seat -1 and the card-back value, which stand for "no seat" and "no card".
        /// </summary>
        public void Clear()
        {
            SeatIndex = -1;
            CardNo = TScripCardNo.scBack;
        }
    }
    #endregion TDealCardLast

    #region GameMsgType
    /// <summary>
    /// Tags keep their angle brackets. Per the existing comments, sg_ tags are sent by the server
    /// and cg_ tags by the client.
    /// </summary>
    public class GameMsgType
    {
        /// <summary>
        /// 服务器发：给玩家发一张非暗杠的牌, <sg_Fa_Pai>接受玩家seatIndex<发牌座号,cardno类型为TScripCardNo
        /// </summary>
        public const string sg_Fa_Pai = "<sg_Fa_Pai>";
        /// <summary>
        /// 服务器发：开杠后给玩家发一张牌, <sg_Fa_Pai_Last>接受玩家seatIndex<发牌座号,cardno类型为TScripCardNo
        /// </summary>
        public const string sg_Fa_Pai_Last = "<sg_Fa_Pai_Last>";

        /// <summary>
        /// 服务器发：所有玩家的牌，长度为DataConfigs.GameStartCardCount
        /// </summary>
        public const string sg_Kan_Pai = "<sg_Kan_Pai>";

        /// <summary>
        /// 服务器：当一家出牌完毕后，询问其他玩家的行动
        /// 只有本家
        /// </summary> 
        public const string sg_Select_Action = "<sg_Select_Action>";

        public const string sg_Fa_Pai_Last_InHand = "<sg_Fa_Pai_Last_InHand>";


        /// <summary>
        /// 服务器：玩家点击了确定按钮后，在所有客户端显示借对身桌面牌显示
        /// 只有本家
        /// </summary>
        public const string sg_Select_Action_Cancel = "<sg_Select_Action_Cancel>";


        /// <summary>
        /// 服务器：询问玩家的行动以及倒计时
        /// </summary>
        public const string sg_CountDown = "<sg_CountDown>";

        /// <summary>
        /// 服务器：玩家不能抢牌，询问是否抢牌
        /// </summary>
        public const string sg_Seize_Pai = "<sg_Seize_Pai>";

        public const string sg_Table_HuXi = "<sg_Table_HuXi>";


        /// <summary>
        /// 服务器发：玩家摆块
        /// </summary>
        public const string sg_Ba_Kuai = "<sg_Ba_Kuai>";

        /// <summary>
        /// 服务器发：其他玩家维牌
        /// </summary>
        public const string sg_Wei_Pai = "<sg_Wei_Pai>";
        /// <summary>
        /// 服务器发：其他玩家跑牌
        /// </summary>
        public const string sg_Pao_Pai = "<sg_Pao_Pai>";
        /// <summary>
        /// 服务器发：其他玩家提牌
        /// </summary>
        public const string sg_Ti_Pai = "<sg_Ti_Pai>";
        /// <summary>
        /// 服务器发：其他玩家补杠
        /// </summary>
        public const string sg_Bu_Zhang = "<sg_Bu_Zhang>";
        /// <summary>
        /// 服务器发：其他玩家打牌
        /// </summary>
        public const string sg_Da_Pai = "<sg_Da_Pai>";
        /// <summary>
        /// 服务器发：其他玩家吃牌
        /// </summary>
        public const string sg_Eat_Pai = "<sg_Eat_Pai>";
        /// <summary>
        /// 服务器发：其他玩家碰牌
        /// </summary>
        public const string sg_Pen_Pai = "<sg_Pen_Pai>";

        public const string sg_Fan_Xin = "<sg_Fan_Xin>";
        /// <summary>
        /// 服务器发：其他玩家胡牌
        /// </summary>
        public const string sg_Win_Pai = "<sg_Win_Pai>";

        /// <summary>
        /// 服务器发：该玩家可选择胡哪些牌
        /// </summary>
        public const string sg_ChooseHit = "<sg_ChooseHit>";

        /// <summary>
        /// 服务器发：选择胡之后确认该玩家为被胡者
        /// </summary>
        public const string sg_Hit_ActivePlayer = "<sg_Hit_ActivePlayer>";

        /// <summary>
        /// 服务器发：一个玩家选择放弃，只通知这家客户端  +1
        /// </summary>
        public const string sg_Win_None = "<sg_Win_None>";
        /// <summary>
        /// 服务器发：开局时，开局前有玩家退出，其他玩家可选择。如不选择，默认5分钟后解除。+1  长度也加1，true or false
        /// </summary>
        public const string sg_Runaway = "<sg_Runaway>";

        public const string sg_Return = "<sg_Return>";

        /// <summary>
        /// 服务器：给玩家手牌
        /// </summary>
        public const string sg_Hand_Pai = "<sg_Hand_Pai>";

        public const string sg_Hand_WeiPai = "<sg_Hand_WeiPai>";
        public const string sg_Hand_TiPai = "<sg_Hand_TiPai>";

        /// <summary>
        /// 服务器：开牌之后游戏暂停直接到结算
        /// </summary>
        public const string sg_ShengPais = "<sg_ShengPais>";

        /// <summary>
        /// 服务器：胡牌牌型
        /// </summary>
        public const string sg_Win_PaiXing = "<sg_Win_PaiXing>";

        public const string sg_Win_HuaYang = "<sg_Win_HuaYang>";


        /// <summary>
        /// 奉顶
        /// </summary>
        public const string sg_FengDing = "<sg_FengDing>";

        public const string sg_WuFuAlarm = "<sg_WuFuAlarm>";//乌胡警告


        /// <summary>
        /// 客户端发服务器：打牌
        /// </summary>
        public const string cg_Da_Pai = "<cg_Da_Pai>";
        /// <summary>
        /// 客户端发服务器：其他玩家吃牌
        /// </summary>
        public const string cg_Eat_Pai = "<cg_Eat_Pai>";
        /// <summary>
        /// 客户端发服务器：其他玩家碰牌
        /// </summary>
        public const string cg_Pen_Pai = "<cg_Pen_Pai>";
        /// <summary>
        /// 客户端发服务器：其他玩家胡牌
        /// </summary>
        public const string cg_Win_Pai = "<cg_Win_Pai>";
        /// <summary>
        /// 客户端发服务器：其他玩家选择放弃
        /// </summary>
        public const string cg_Null_Pai = "<cg_Null_Pai>";
    }
    #endregion
}
