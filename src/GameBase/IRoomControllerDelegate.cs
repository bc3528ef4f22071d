using GameBase;

namespace GameBase
{
    // 房间控制代理。
    public interface IRoomControllerDelegate
    {
        // 收到退出在线游戏（离开房间）。
        void didReceiveExitOnlineGame(IControllerBase sender, RoomCommDataBase commData);
    }
}
