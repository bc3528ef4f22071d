/*
 * Holds client-side room state for this game, together with the helper types and parsers that fill
 * it. RoomCommData adds a dealt-card counter and two countdowns to the base room data. It builds a
 * TRoomCharacter for each seat so RoomComm can cast seat entries back, and it resets its extras in
 * restartGame. The structs carry parsed results for doubling, comparison, special hands and
 * countdowns, and THomeRunInfo gathers the targets of one shooter. RoomProtocolParse turns server
 * string lists into these types by fixed position, with the tag at 0. int.Parse throws
 * FormatException on any non-numeric field.
 */
using GameBase;
using System;
using System.Collections.Generic;
using ScripCardType;
namespace GameBase
{
    public class RoomCommData : RoomCommDataBase
    {
        /// <summary>
        /// These hold the latest doubling and arranging countdowns as received, and restartGame
        /// clears both.
        /// </summary>
        public TCountDownMsg DoubleCountDown = new TCountDownMsg();
        public TCountDownMsg BaiPaiCountDown = new TCountDownMsg();
        public int m_DealedCardsCount = 0;

        public RoomCommData()
        {
        }

        protected override TGameRoomCharacter createUserWithBaseInfo(TCharacterBase baseUser)
        {
            // Every seat is built as TRoomCharacter, which lets RoomComm and getRemainCardsCount
            // cast seat entries to that type. A null base user yields a reset character instead of
            // null.
            TRoomCharacter roomUser = new TRoomCharacter();
            if (baseUser != null)
            {
                roomUser.assign(baseUser);
            }
            else
            {
                roomUser.reset();
            }
            return roomUser;
        }

        public override RoomCommDataBase deepCopy()
        {
            return this;
        }

        public int getRemainCardsCount(int seatIndex)
        {
            // An empty or unknown seat reports zero cards.
            TRoomCharacter roomCharacter = (TRoomCharacter)getPlayerInfoBySeatIdx(seatIndex);
            if(roomCharacter != null)
            {
                return roomCharacter.remainCardCount;
            }
            return 0;
        }

        public override void restartGame()
        {
            base.restartGame();
            // 重置发牌计数
            m_DealedCardsCount = 0;

            // 双倍倒计时
            DoubleCountDown.Clear();
            // 摆牌倒计时
            BaiPaiCountDown.Clear();
        }

        public IEnumerable<int> getJoinedPlayerSeatIdx()
        {
            return m_JoinedPlayerIdxsDic.Keys;
        }

        public List<TGameRoomCharacter> CloneRoomCharacter
        {
            get
            {
                List<TGameRoomCharacter> chrList = new List<TGameRoomCharacter>();
                // Walks seats 0 to minPlayerCount minus one and adds each entry as returned,
                // including any null for an empty seat, so list position equals seat index.
                for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; i++)
                {
                    chrList.Add(getPlayerInfoBySeatIdx(i));
                }
                return chrList;
            }
        }
    }

    public struct TCountDownMsg
    {
        public int CountDown;
        public long receivedTimeTicks;
        public float CountDownRevised
        {
            get
            {
                // Subtracts the time since receipt, as converted by ticksRoundToMilliseconds, from
                // CountDown, so CountDown must be in that helper's unit. After Clear the receipt
                // time is 0, so the elapsed term spans all of DateTime.Now.Ticks and the result
                // falls far below zero.
                return CountDown - (float)(DateTime.Now.Ticks - receivedTimeTicks).ticksRoundToMilliseconds();
            }
        }

        public void Clear()
        {
            CountDown = 0;
            receivedTimeTicks = 0;
        }
    }

    public struct TComparePaiInfo
    {
        public int Index;
        public int Rank;
        public int PaiFan;
        public int DoubleFan;
        public int TotalFan
        {
            get
            {
                // For example, PaiFan 3 with DoubleFan 2 gives 5.
                return PaiFan + DoubleFan;
            }
        }
    }

    public class THomeRunInfo
    {
        private List<TShootInfo> m_Target = new List<TShootInfo>();
        public int Shooter;
        public int WinFan;
        public THomeRunInfo()
        {

        }

        public void AddShootInfo(TShootInfo info)
        {
            m_Target.Add(info);
        }

        public bool HasHomeRun
        {
            get
            {
                // True only with exactly three targets; two or four targets report no home run.
                return Count == 3;
            }
        }

        public int Count
        {
            get
            {
                return m_Target.Count;
            }
        }

        public void Clear()
        {
            m_Target.Clear();
            Shooter = -1;
            WinFan = 0;
        }

        public TShootInfo this[int index]
        {
            get
            {
                return m_Target[index];
            }
        }

        public List<TShootInfo> Target
        {
            get
            {
                return m_Target;
            }
        }

        public void assign(THomeRunInfo src)
        {
            // Clears first, so the targets are replaced rather than appended.
            Clear();
            Shooter = src.Shooter;
            WinFan = src.WinFan;
            this.m_Target.AddRange(src.Target);
        }
    }

    public struct TSpecialPaiInfo
    {
        public int SeatIndex;
        public TSpecialPaiType Type;
        public int Fan;
        public int Tax;
        public ChinesePokerAI.TCardNo[] Cards;
        public int[] Money;
        // seatType ==> money
        public Dictionary<TSeatType, long> SeatMoney;

        public void Clear()
        {
            SeatIndex = -1;
            Type = TSpecialPaiType.sptNone;
            Fan = 0;
            Tax = 0;
            Cards = null;
            Money = null;
        }

        public bool IsSpecialPaiInfo
        {
            get
            {
                return (Type != TSpecialPaiType.sptNone);
            }
        }
    }

    public class TPaiPuStatus
    {
        public const string Start = "Start";
        public const string End = "End";
    }

    //包含协议解析方法
    public class RoomProtocolParse
    {
        public RoomProtocolParse()
        {

        }

        /// <summary>
        /// Each field from position 3 onward is one segment flag, where "1" means doubled and
        /// anything else means not doubled. For example, fields "1","0","1" make segments 0, 1 and
        /// 2 doubled, not doubled and doubled.
        /// </summary>
        public static List<TDoubleInfo> parseDoubleBroadcastMsg(List<string> strList)
        {
            List<TDoubleInfo> doubleInfos = new List<TDoubleInfo>();
            for (int i = 3; i < strList.Count; i++)
            {
                TDoubleInfo doubleInfo = new TDoubleInfo();
                doubleInfo.DuanIndex = i - 3;
                doubleInfo.IsDouble = "1".Equals(strList[i]);
                doubleInfos.Add(doubleInfo);
            }
            return doubleInfos;
        }

        public static TDoubleInfo parseDoubleMsg(List<string> strList)
        {
            TDoubleInfo doubleInfo = new TDoubleInfo();
            // The server numbers segments from 1, so "2" becomes DuanIndex 1.
            doubleInfo.DuanIndex = int.Parse(strList[3]) - 1;
            doubleInfo.IsDouble = "1".Equals(strList[4]);
            doubleInfo.OptResult = "1".Equals(strList[5]);

            return doubleInfo;
        }

        public static TCountDownMsg ParseCountDownMsg(List<string> strList, long receivedTimeTicks)
        {
            TCountDownMsg countDownMsg = new TCountDownMsg();
            countDownMsg.CountDown = int.Parse(strList[2]);
            // The receive time is kept with the value so CountDownRevised can subtract the time
            // since arrival.
            countDownMsg.receivedTimeTicks = receivedTimeTicks;
            return countDownMsg;
        }

        public static TBaiPaiError parseBaiPaiError(List<string> strList)
        {
            TBaiPaiError error = new TBaiPaiError();
            error.SeatIndex = int.Parse(strList[2]);
            error.Reason = strList[3];
            return error;
        }

        public static List<TComparePaiInfo> parseComparePainMsg(List<string> strList)
        {
            List<TComparePaiInfo> result = new List<TComparePaiInfo>();
            // Each field from position 3 onward is one result in the form "rank;paiFan;doubleFan",
            // and Index is its order counted from 0. For example, "1;3;2" gives Rank 1, PaiFan 3,
            // DoubleFan 2 and TotalFan 5. A field with fewer than three parts throws
            // IndexOutOfRangeException.
            for (int i = 3; i < strList.Count; i++)
            {
                TComparePaiInfo info = new TComparePaiInfo();
                info.Index = i - 3;
                string[] splits = strList[i].Split(';');
                info.Rank = int.Parse(splits[0]);
                info.PaiFan = int.Parse(splits[1]);
                info.DoubleFan = int.Parse(splits[2]);
                result.Add(info);
            }
            return result;
        }

        public static TShootInfo parseShootMsg(List<string> strList)
        {
            TShootInfo info = new TShootInfo();
            info.TargetSeatIndex = int.Parse(strList[3]);
            info.ShootFan = int.Parse(strList[4]);
            return info;
        }
        // 特殊牌通知：<sg_Special_Pai><RoomName><SeatIndex><CardNos><SptNo.><SptFan><额外金额列表><Tax>
        public static TSpecialPaiInfo parseSpecialPaiMsg(IList<string> strList)
        {
            TSpecialPaiInfo info = new TSpecialPaiInfo();
            info.SeatIndex = int.Parse(strList[2]);
            info.Cards = strList[3].stringToCardNoArray();
            info.Type = (TSpecialPaiType)int.Parse(strList[4]);
            info.Fan = int.Parse(strList[5]);
            // The money field is a semicolon list, so "10;-5;-5" gives [10, -5, -5]. An empty
            // field splits into one empty string, and int.Parse throws on it. SeatMoney is not
            // filled here.
            info.Money = Array.ConvertAll<string, int>(strList[6].Split(';'), int.Parse);
            info.Tax = int.Parse(strList[7]);
            return info;
        }

        public static TDealedCardsMsg parseDealedCardsMsg(List<string> strList)
        {
            TDealedCardsMsg info = new TDealedCardsMsg();
            info.seatIdx = int.Parse(strList[2]);
            info.cards = strList.stringListToCardNoArray(3);
            return info;
        }
    }

}
