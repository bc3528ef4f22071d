using GameBase;

namespace GameBase
{
    // IHallSceneBaseDelegate的基接口。
    public interface IHallSceneBase
    {
        // 重绘帧。
        void update(long msElapsed);

        // 收到初始化完成。
        void didReceiveInitCompletion();

        // 收到玩家聊天的事件。
        void didReceivePlayerChat(TChatInfo info);

        // 收到指导信息。
        void didReceiveGuideMessageInHall(TGuideMessage msg);

        // 收到金币不足信息。
        void didReceiveNotEnoughMoney(string err);

        // 收到排队信息。
        void updateQueueInfo(TQueueInfo info);

        // 设置委托对象。
        void setDelegateBase(IHallSceneBaseDelegate delegateBase);

        // 收到服务器错误信息。
        void didReceiveErr(string err);
        
        // 收到退出大厅。
        void didReceiveExit();
    }
}
