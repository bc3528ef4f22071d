namespace Generic.Store
{
    // 商品在商店中的类别，按此顺序排列。
    public enum TStoreCategory
    {
        // 普通服饰。
        stDress = 0,

        // 出售的道具。
        stProp = 1,

        // 玩家拥有的道具。
        stPlayerProp = 2
    }
}
