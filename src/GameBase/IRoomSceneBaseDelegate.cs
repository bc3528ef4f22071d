using GameBase;

namespace GameBase
{
    // 房间场景代理的基接口。
    public interface IRoomSceneBaseDelegate
    {
        // 请求克隆房间数据。
        RoomCommDataBase requireCloneData();

        // 请求clone当前服务器信息。
        TGameServerBase requireCloneCurServer();

        // 按座位号clone玩家信息。
        TGameRoomCharacter clonePlayerBySeatIdx(int seatIdx);

        // 房间名。
        string roomName { get; }

        // 自己的座位号。
        int selfSeatIdx { get; }

        // 请求取消托管。
        void requireCancelDelegate();

        // 请求退出房间。
        void requireExitGameRoom();

        // 请求开始游戏。
        void requestToStart();
    }
}
