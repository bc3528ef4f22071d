using GameBase;

namespace GameBase
{
    // EntranceComm将收到的消息交付给它的EntranceCommDelegate。
    public interface IEntranceCommDelegateBase
    {
        // 更新换装配置文件。
        void updateDressConfig();

        // 收到进入登陆结果。
        void didReceiveSignInCompletion(TLoginResult result, string info);
    }
}
