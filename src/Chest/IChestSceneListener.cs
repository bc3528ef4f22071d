using GameBase;

namespace Chest
{
    // 宝箱场景监听接口。
    public interface IChestSceneListener
    {
        // 发送宝箱支持请求。
        void SendChestSupport();

        // 发送开启任务请求。
        void SendOpenTask(string taskId);

        // 发送领取奖励请求。
        void SendReceiveAward(string taskId);

        // 增加通信通道的区块计数。
        void RetainBlockCount(DispatchMessage.TChannel channel);

        // 减少通信通道的区块计数。
        void ReleaseBlockCount(DispatchMessage.TChannel channel);
    }
}
