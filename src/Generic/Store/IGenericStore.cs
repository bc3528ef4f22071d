/*
 * Declares the recharge store: set the SSO user, request and look up products, buy one and verify
 * receipts. Results go to the Scenes receiver.
 */
namespace Generic.Store
{
    // 充值商店接口。
    public interface IGenericStore
    {
        // 商店结果的接收者。
        IGenericStoreScenes Scenes { get; set; }

        // 设置当前SSO账号。
        void SetCurrentUser(string name, string password);

        // 是否正在校验订单。
        bool IsVerifyingReceipt { get; }

        // 在产品列表中寻找产品。
        int IndexOf(string productIdentifer);

        // 获取产品。
        TProduct GetProduct(string productIdentifer);

        /// <summary>
        /// Overload that takes a position in the product list instead of an identifier.
        /// </summary>
        TProduct GetProduct(int index);

        // 产品个数。
        int GetProductCount();

        // 请求产品列表。
        void GetProducts(string purchaseType, bool isRefresh);

        // 购买产品。
        void BuyProduct(string purchaseType, string productIdentifer);

        // 校验当前账户的订单。
        void VerifyCurrentReceipt();
    }
}
