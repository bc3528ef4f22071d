namespace GameBase
{
    // 货币类型。
    public enum TMoneyType
    {
        mtNone = 0,     // 无
        mtChip,         // 筹码
        mtCoins         // 金币
    }
}
