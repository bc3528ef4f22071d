using GameBase;

namespace GameBase
{
    // 定义房间公共监听接口。
    public interface IRoomComListener
    {
        // 注册消息处理过程。
        void registerMsgProcs(DispatchMessage dispatcher);

        // 设置通信数据。
        void setCommData(RoomCommDataBase data);
    }
}
