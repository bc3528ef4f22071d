using GameBase;

namespace GameBase
{
    // 房间网络中心（RoomComm）与委托的扩展交互接口。
    public interface IRoomCommDelegate
    {
        // 收到玩家升级（经验变化）。
        void didReceivePlayerUpgrade(int seatIndex);

        // 清除房间中的其他玩家。
        void clearOtherPlayersInRoom();
    }
}
