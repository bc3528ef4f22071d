using GameBase;

namespace GameBase
{
    // 大厅控制代理。
    public interface IHallControllerDelegate
    {
        // 收到退出大厅。
        void didReceiveExitHall(IControllerBase sender,
                                bool wantToJoinedRoom,
                                CardNetClient netClient,
                                DispatchMessage dispatcher,
                                HallCommDataBase commData);
    }
}
