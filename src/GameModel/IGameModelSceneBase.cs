namespace GameModel
{
    // 游戏场景的基接口。
    public interface IGameModelSceneBase
    {
        // 开局
        void didReceivedBeginPlay(TBeginPlay data);

        // 结算
        void didReceivedBalance();

        // 当前出牌玩家
        void didReceivedHitActivePlayer(int seatIndex);
    }
}
