using GameBase;

namespace GameBase
{
    // 入口控制代理。
    public interface IEntranceControllerDelegate
    {
        // 收到退出正门。
        void didReceiveExitEntrance(IControllerBase sender,
                                    bool wantToJoinedServer,
                                    TGameServerBase joinedServer,
                                    EntranceCommDataBase commData);
    }
}
