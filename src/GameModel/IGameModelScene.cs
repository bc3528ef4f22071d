using System.Collections.Generic;
using ScripCardType;

namespace GameModel
{
    // 字牌游戏场景接口，由 TGameController 调用。
    public interface IGameModelScene : IGameModelSceneBase
    {
        // 设置场景的委托（控制器）
        void SetGameSceneDelegate(IGameSceneDelegate gameSceneDelegate);

        // 四家发牌完成
        void didReceiveDealedCardsCompletion();

        // 发最后一张牌
        void didReceiveDealedCardsLast(TScripCardNo cardNo);

        // 最后一张牌进入庄家手牌
        void didReceiveDealedCardLastInHand();

        // 询问行动
        void didReceiveSelectAction(TSelectAction action);

        // 取消询问
        void didReceiveSelectActionCancel(TSelectActionCancel data);

        // 翻牌（摸牌）
        void didReceiveSeizeCard(TSeizeCard data);

        // 偎牌
        void didReceiveWeiCard(TWeiCard data);

        // 跑牌
        void didReceivePaoCard(TPaoCard data);

        // 提牌
        void didReceiveTiCard(TTiCard data);

        // 补张
        void didReceiveBuZhang(TBuZhang data);

        // 打牌
        void didReceiveDaCard(TDaCard data);

        // 吃牌
        void didReceiveEatCard(TEatCard data);

        // 碰牌
        void didReceiveButtCard(TButtCard data);

        // 胡牌
        void didReceiveWinCard(TWinCard data);

        // 荒庄
        void didReceiveWinNone();

        // 逃跑（掉线）
        void didReceiveRunAway(TRunAway data);

        // 玩家回归
        void didReceiveReturn(TReturn data);

        // 倒计时
        void didReceiveCountDown(List<TCountDown> data, long receiveTimeTicks);

        // 胡牌牌型
        void didReceiveWinPaiXing();

        // 乌胡（五福）警告
        void didReceiveWuFuAlarm(TWuFuAlarm data);

        // 坎牌
        void DidReceivedKanCard(TKanCard data);

        // 桌面胡息
        void didReceiveTableHuXi(TTableHuXi data);
    }
}
