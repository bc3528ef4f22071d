/*
 * Store calls to buy a prop or refresh the prop list and wealth, each passing an SSO URL and
 * credentials.
 */
using GameBase;

namespace GameBase
{
    public interface IExchangeStore
    {
        // 购买道具。
        void BuyProps(string ssoUrl, string userName, string password, int propsId);

        // 刷新道具列表。
        void RefreshPropsList(string ssoUrl, string userName, string password);

        // 刷新财富信息。
        void RefreshMoneyInfos(string ssoUrl, string userName, string password);
    }
}
