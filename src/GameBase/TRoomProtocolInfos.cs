/*
 * RoomProtocolParse 填充的记录（十三水沿用的加倍、摆牌、打枪、发牌消息）。
 */
namespace GameBase
{
    // 加倍信息
    public struct TDoubleInfo
    {
        public int DuanIndex;       // 第几墩
        public bool IsDouble;       // 是否加倍
        public bool OptResult;      // 操作结果
    }

    // 摆牌错误
    public struct TBaiPaiError
    {
        /// <summary>
        /// The seat whose arrangement was rejected, with the reason text kept in Reason.
        /// </summary>
        public int SeatIndex;
        public string Reason;
    }

    // 打枪信息
    public struct TShootInfo
    {
        public int TargetSeatIndex; // 被打枪的座位
        public int ShootFan;        // 打枪番数
    }

    // 发牌消息
    public struct TDealedCardsMsg
    {
        public int seatIdx;
        /// <summary>
        /// Like any array field in a struct, this is null in a default-constructed value until it
        /// is assigned.
        /// </summary>
        public ChinesePokerAI.TCardNo[] cards;
    }
}
