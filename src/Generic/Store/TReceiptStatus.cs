namespace Generic.Store
{
    // 订单校验状态（服务器返回的整数）。
    // 0 也被当作成功处理（见 GenericStore.doBuyProduct）。
    public enum TReceiptStatus
    {
        // 成功。
        psSucc = 1,

        // 超时。
        psTimeOut = 2
    }
}
