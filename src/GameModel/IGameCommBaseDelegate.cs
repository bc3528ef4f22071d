namespace GameModel
{
    // 游戏网络层（TGameCommBase）与控制器的公共交互接口。
    public interface IGameCommBaseDelegate
    {
        // 收到牌谱（回放）开始/结束。
        void didReceivedGameInHistory(bool isInHistory);

        // 收到当前出牌玩家。
        void didReceivedHitActivePlayer(int seatIndex);

        // 收到结算。
        void didReceivedBalance();

        // 收到开局。
        void didReceivedBeginPlay(TBeginPlay data);

        // 收到分享庄费用。
        void didReceiveGameTax(int tax);
    }
}
