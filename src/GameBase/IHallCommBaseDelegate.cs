using GameBase;

namespace GameBase
{
    // 大厅网络中心与委托的交互接口。
    public interface IHallCommBaseDelegate
    {
        // client与server端数据初始化完成。
        void didReceiveInitCompletion();

        // 收到退出大厅信息。
        void didReceiveExitHall(bool isSelfExit, string userName);

        // 收到进入游戏房间。
        void didReceiveJoinedRoom(TJoinedGameRoomInfo roomInfo);

        // 收到玩家聊天信息。
        void didReceivePlayerChat(TChatInfo info);

        // 收到指导信息。
        void didReceiveGuideMessageInHall(TGuideMessage msg);

        // 更新排队信息。
        void updateQueueInfo(TQueueInfo info);

        // 收到错误信息。
        void didReceiveErrInHall(string err);
    }
}
