namespace Generic.Store
{
    // 促销类型（服务器返回的整数）。
    public enum TPromotionsType
    {
        // 无促销。
        ptNone = 0
    }
}
