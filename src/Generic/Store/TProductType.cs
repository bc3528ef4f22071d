namespace Generic.Store
{
    // 商品类型，放在弹出框的 intTag 中。
    public enum TProductType
    {
        // 服饰道具。
        ptDress = 0
    }
}
