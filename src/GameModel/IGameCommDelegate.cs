using System.Collections.Generic;
using ScripCardType;

namespace GameModel
{
    // 字牌游戏网络层（TGameComm）与控制器的交互接口。
    public interface IGameCommDelegate : IGameCommBaseDelegate
    {
        // 发牌
        void DisposeDealCard(TDealCard dealCard);

        // 发最后一张牌（亮出）
        void DisposeDealCardLastCard(TDealCardLast data);

        // 最后一张牌进入庄家手牌
        void DidReceiveDealedCardLastInHand();

        // 坎牌
        void DidReceivedKanCard(TKanCard data);

        // 询问玩家的行动
        void DisposeSelectAction(TSelectAction data);

        // 取消询问
        void DisposeSelectActionCancel(TSelectActionCancel data);

        // 翻牌（摸牌）
        void DisposeSeizeCard(TSeizeCard data);

        // 桌面胡息
        void DisposeTableHuXi(TTableHuXi data);

        // 把块
        void DisposeBaKuai(TBaKuai data);

        // 偎牌
        void DisposeWeiCard(TWeiCard data);

        // 跑牌
        void DisposePaoCard(TPaoCard data);

        // 提牌
        void DisposeTiCard(TTiCard data);

        // 补张
        void DisposeBuZhang(TBuZhang data);

        // 打牌
        void DisposeDaCard(TDaCard data);

        // 吃牌
        void DisposeEatCard(TEatCard data);

        // 碰牌
        void DisposeButtCard(TButtCard data);

        // 胡牌
        void DisposeWinCard(TWinCard data);

        // 花样
        void didReceiveWinHuaYang(TWinHuaYang data);

        // 可以出牌
        void didReceiveChooseHit(int actionKey, int seatIndex);

        // 荒庄
        void DisposeWinNone(TWinNone data);

        // 逃跑（掉线）
        void DisposeRunAway(TRunAway data);

        // 玩家回归
        void DisposeReturn(TReturn data);

        // 重连手牌
        void DisposeHandCard(THandCard data);

        // 偎手牌
        void DisposeHandWeiCard(THandWeiCard data);

        // 提手牌
        void DisposeHandTiCard(THandTiCard data);

        // 剩余牌
        void DisposeShengCard(TScripCardNo[] cardNos);

        // 胡牌牌型
        void DisposeWinPaiXing(TWinPaiXing data);

        // 倒计时
        void DisposeCountDown(List<TCountDown> data, long receiveTimeTicks);

        // 封顶
        void DisposeFenDing(TFenDing data);

        // 输赢金额
        void DisposeChangeMoney(List<int> data);

        // 乌胡（五福）警告
        void didReceiveWuFuAlarm(TWuFuAlarm data);
    }
}
