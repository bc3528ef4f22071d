namespace Generic.Store
{
    // 商品的拥有状态（TOwnAttribute.status 为服务器返回的整数）。
    public enum TOwnStatus
    {
        // 未拥有。
        psUnkown = 0,

        // 已装备。
        psEquipped = 1,

        // 已拥有，未装备。
        psUnequipped = 2
    }
}
