using GameBase;

namespace GameBase
{
    // 定义交易控制器接口。
    public interface IExchangeStoreDelegate
    {
        // 收到道具列表。
        void didReceivePropsArray(bool isValid,
                                  TPropsItem[] propsArray,
                                  string errorString);
        // 收到购买道具结果。
        void didReceiveBuyPropsResult(bool isValid,
                                      TBuyPropsResult result,
                                      string errorString);
        // 收到财富信息。
        void didReceiveMoneyInfos(bool isValid,
                                  TPropsMoneyInfos infos,
                                  string errorString);
    }
}
