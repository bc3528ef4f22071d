namespace ScripCardType
{
    // 胡牌方式，由服务器在 <sg_Win_Pai> 中给出。
    public enum THuType
    {
        htNone = 0,     // 无胡牌的牌组
        htNormal,       // 普通胡
        htTianHu,       // 天胡
        htButt,         // 碰胡
        htWei,          // 偎胡
        htPao,          // 跑胡
        htTi,           // 提胡
        htSingle,       // 单钓（对子）
        htEat2710,      // 吃二七十胡
        htEatButt,      // 吃绞牌（两张另一大小）胡
        htEatHead,      // 吃在头胡
        htEatMiddle,    // 吃在中胡
        htEatSingle,    // 吃绞牌（一张另一大小）胡
        htEatTrail      // 吃在尾胡
    }
}
