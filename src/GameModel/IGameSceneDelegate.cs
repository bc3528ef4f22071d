using GameBase;
using ScripCardType;

namespace GameModel
{
    // 游戏场景回调控制器的接口：玩家操作、游戏数据与消息派发的锁定。
    public interface IGameSceneDelegate : ModelBase.IGameSceneBaseDelegate
    {
        // 出牌
        void doHitCard(TScripCardNo cardNo);

        // 吃牌（含两次比牌，未用为 etNull）
        void doEatCard(TScripCardNo cardNo, TEatType eatType, TEatType firstBiType, TEatType secondBiType);

        // 碰牌
        void doButtCard(TScripCardNo cardNo);

        // 胡牌
        void doWinCard(TScripCardNo cardNo);

        // 放弃
        void doNullCard();

        // 游戏数据
        TGameData GameData { get; }

        // 按座位视角取玩家信息
        TCharacterBase GetUserInfo(TSeatType seat);

        // 锁定某通道的消息派发
        void RetainBlockCount(DispatchMessage.TChannel channel);

        // 解除某通道的锁定
        void ReleaseBlockCount(DispatchMessage.TChannel channel);
    }
}
