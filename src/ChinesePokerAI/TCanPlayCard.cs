namespace ChinesePokerAI
{
    // 出牌限制。
    public enum TCanPlayCard
    {
        // 可出牌或过。
        cpPlayCardOrPass = 0,

        // 必须出牌。
        cpMustPlayCard = 1,

        // 必须过。
        cpMustPass = 2
    }
}
