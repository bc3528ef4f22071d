namespace Generic.Store
{
    // 充值商店把结果交付给它的场景。
    public interface IGenericStoreScenes
    {
        // 收到订单校验结果。
        void didReceiveReceiptResult(bool isVerified, TReceiptResult result, string error);

        // 收到产品列表。
        void didReceiveProducts(bool isValid, TProduct[] products, string error);

        // 购买许可通过，开始支付。
        void didEncashStart(string productIdentifer);
    }
}
