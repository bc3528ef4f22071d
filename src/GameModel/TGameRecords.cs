/*
 * 游戏协议记录：由 ParseRoomProtocol / RoomProtocolBase 逐字段填充（见 NetProtocol.cs），
 * 再经 TGameController 交给场景。座位号均为服务器座位号。
 */
using System;
using System.Collections.Generic;
using ScripCardType;

namespace GameModel
{
    #region TBeginPlay
    /// <summary>
    /// Start-of-game record passed to didReceivedBeginPlay on both the comm delegate and the scene.
    /// </summary>
    public struct TBeginPlay
    {
        //操作时限（毫秒）
        public int ActionTimes;
        //庄家座位
        public int DelearIndex;
    }
    #endregion

    #region TDealCard
    /// <summary>
    /// Cards dealt to one seat, handed to the controller through DisposeDealCard.
    /// </summary>
    public struct TDealCard
    {
        public Int32 SeatIndex;
        public TScripCardNo[] CardNos;
    }
    #endregion

    #region TKanCard
    public struct TKanCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
    }
    #endregion

    #region TSelectAction
    /// <summary>
    /// Action offer on CardNo for SeatIndex; the replies are IGameSceneDelegate's doEatCard,
    /// doButtCard, doWinCard or doNullCard. The 43 EatTypeTree slots leave room for eat index e and
    /// bi index b from 0 to 5: for e = 1, the first bi list sits in slot 2, and for b = 2 the
    /// second bi list sits in slot (1+1)*6+1+2 = 15.
    /// </summary>
    public struct TSelectAction
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        //可碰
        public bool CanButt;
        //可胡
        public bool CanWin;
        //可吃
        public bool CanEat;
        //吃牌树：43个槽，0为首选，e+1为吃e后的比牌，(e+1)*6+1+b为第二次比牌
        public List<TEatType>[] EatTypeTree;
        public int ActionKey;
        //可取消
        public bool CanCancel;
        //收到消息的时刻（DateTime.Ticks）
        public long ReceiveTimeTicks;
    }
    #endregion

    #region TSelectActionCancel
    /// <summary>
    /// Withdraws the offer a TSelectAction made to SeatIndex.
    /// </summary>
    public struct TSelectActionCancel
    {
        public Int32 SeatIndex;
    }
    #endregion

    #region TSeizeCard
    public struct TSeizeCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
    }
    #endregion

    #region TBaKuai
    public struct TBaKuai
    {
        public Int32 SeatIndex;
        //把块
        public bool IsBaKuai;
    }
    #endregion

    #region TWeiCard
    public struct TWeiCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        //臭偎
        public bool IsChouWei;
    }
    #endregion

    #region TPaoCard
    public struct TPaoCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        public TPaoType PaoType;
    }
    #endregion

    #region TTiCard
    /// <summary>
    /// TiType follows TTiType: 0 upgrades a wei, 1 a kan held in hand, and other values mean four
    /// cards taken straight from hand.
    /// </summary>
    public struct TTiCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        public TTiType TiType;
    }
    #endregion

    #region TBuZhang
    public struct TBuZhang
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
    }
    #endregion

    #region TDaCard
    public struct TDaCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        //是否从手牌打出（否则为亮在桌上的牌）
        public bool IsHandCard;
    }
    #endregion

    #region TEatCard
    /// <summary>
    /// EatTypeTree here is one chosen path rather than TSelectAction's list per slot, in line with
    /// doEatCard's eat, first bi and second bi arguments.
    /// </summary>
    public struct TEatCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        //吃牌类型，其后为比牌类型
        public TEatType[] EatTypeTree;
    }
    #endregion

    #region TButtCard
    public struct TButtCard
    {
        public Int32 SeatIndex;
        public TScripCardNo CardNo;
        //被碰的人
        public Int32 FromSeatIndex;
    }
    #endregion

    #region TWinNone
    public struct TWinNone
    {
        public int Count;
        public bool CanLeaveFree;
    }
    #endregion

    #region TRunAway
    public struct TRunAway
    {
        public Int32 SeatIndex;
        //掉线
        public bool IsOffLine;
    }
    #endregion

    #region TReturn
    public struct TReturn
    {
        public string PlayerName;
        public Int32 SeatIndex;
    }
    #endregion

    #region THandCard
    /// <summary>
    /// A seat's hand sent again, delivered through DisposeHandCard, which the comm delegate
    /// describes as the reconnect hand.
    /// </summary>
    public struct THandCard
    {
        public Int32 SeatIndex;
        public TScripCardNo[] CardNos;
        //胡的牌（可无）
        public TScripCardNo WinCardNo;
    }
    #endregion

    #region THandWeiCard
    /// <summary>
    /// Cards of a seat's hand wei, passed to DisposeHandWeiCard.
    /// </summary>
    public struct THandWeiCard
    {
        public Int32 SeatIndex;
        public TScripCardNo[] CardNos;
    }
    #endregion

    #region THandTiCard
    /// <summary>
    /// Cards of a seat's hand ti, passed to DisposeHandTiCard.
    /// </summary>
    public struct THandTiCard
    {
        public Int32 SeatIndex;
        public TScripCardNo[] CardNos;
    }
    #endregion

    #region TCountDown
    /// <summary>
    /// Sent as a list with its arrival time in DateTime ticks; one millisecond is 10,000 ticks, so
    /// a CountDown of 5,000 equals 50,000,000 ticks.
    /// </summary>
    public struct TCountDown
    {
        public Int32 SeatIndex;
        //剩余时间（毫秒）
        public int CountDown;
        //是否在用时间银行
        public bool IsBankTime;
    }
    #endregion

    #region TWuFuAlarm
    /// <summary>
    /// Passed to didReceiveWuFuAlarm on both the comm delegate and the scene.
    /// </summary>
    public struct TWuFuAlarm
    {
        public Int32 SeatIndex;
    }
    #endregion
}
