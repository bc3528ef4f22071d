using System.Collections.Generic;
using GameBase;

namespace GameBase
{
    // 房间网络中心与委托的交互接口。
    public interface IRoomCommBaseDelegate
    {
        // 收到错误信息。
        void didReceiveRoomError(string err);

        // 收到聊天信息。
        void didReceiveChat(TChatInfo info);

        // 更新所有玩家信息。
        void updateAllUserInfo(List<TGameRoomCharacter> chrs);

        // 收到换房间。
        void didReceiveChangeRoom(string oldRoomName, string newRoomName);

        // 更新玩家基本信息。
        void updateUserBaseInfo(int seatIdx, TGameRoomCharacter chr);

        // 收到玩家加入房间。
        void didReceivePlayerJoined(int seatIdx, TGameRoomCharacter chr);

        // 更新玩家状态。
        void updatePlayerState(int seatIdx, TUserState st);

        // 收到玩家退出房间。
        void didReceivePlayerExitRoom(int seatIdx, bool isSelfExit);

        // 收到等待开始游戏。
        void didReceiveWaitingToStartGame(bool needCountdown, int msCountdown);

        // 收到玩家准备。
        void didReceivePlayerReady(int seatIdx, bool ready);

        // 更新倒计时信息。
        void updateCountdownInfo(int seatIdx, int msCountdownTime, bool usedBank);

        // 收到指导信息。
        void didReceiveGuideMessage(TGuideMessage guideMessage);

        // 收到牌谱（回放）状态。
        void didReceiveGameHistory(bool isInHistory);

        // 更新当前玩家。
        void updateActivePlayer(int seatIdx);

        // 收到游戏开始。
        void didReceiveGameStarted();

        // 收到游戏结算。
        void didReceiveGameBalance();

        // 收到服务器托管。
        void didReceiveServerDelegate(int seatIdx, bool isDelegate);

        // 收到绑定返还金币信息。
        void didReceiveBindingReturnGoldInfo(TBindingReturnGoldInfo returnInfo);

        // 收到服装过期。
        void didReceiveDressExpired(TDressExpiredMessage msg);

        // 更新玩家形象。
        void updateAvatarInfos(int seatIdx, TCharacterBase chr, bool isCompletion);

        // 更新剩余操作时间（时间银行）。
        void updateRemainOperationTimeInfo(int seatIdx, int msRemainTime, bool needEffect);

        // 更新自己是否在排队。
        void updateSelfIsQueueing(bool isQueueing);

        // 更新网络延时状态。
        void updateNetDelayState(bool isOverTime);
    }
}
