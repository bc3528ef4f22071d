using GameBase;

namespace GameBase
{
    // 房间场景的扩展接口。
    public interface IRoomScene : IRoomSceneBase
    {
        // 设置场景委托。
        void setSceneDelegate(IRoomSceneDelegate sceneDelegate);

        // 收到玩家升级（经验变化）。
        void didReceivePlayerUpgrade(int seatIndex);

        // 清除房间中的其他玩家。
        void clearOtherPlayersInRoom();
    }
}
