namespace Chest
{
    // 宝箱场景代理接口。
    public interface IChestSceneDelegate
    {
        // 收到任务信息。
        void didReceivedTaskInfo(TTaskInfo data);

        // 收到开启任务。
        void didReceivedOpenTask(TOpenTask data);

        // 收到任务进度。
        void didReceivedTaskProgress(TTaskProgress data);

        // 收到领取奖励。
        void didReceivedReceiveAward(TTaskAward data);

        // 收到任务过期。
        void didReceivedExpired(TTaskExpired data);

        // 设置场景监听者。
        void SetSceneListener(IChestSceneListener listener);
    }
}
