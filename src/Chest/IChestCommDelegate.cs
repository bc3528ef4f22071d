namespace Chest
{
    // 宝箱网络中心将收到的消息交付给它的代理。
    public interface IChestCommDelegate
    {
        // 收到是否支持宝箱。
        void didReceivedChestSupport(bool isSupport);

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
    }
}
