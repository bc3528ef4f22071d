using GameBase;

namespace GameBase
{
    // 大厅场景代理的基接口。
    public interface IHallSceneBaseDelegate
    {
        // 请求克隆大厅数据。
        HallCommDataBase requireCloneData();

        // 请求clone个人信息。
        TCharacterBase requireCloneSelfInfo();

        // 请求clone当前服务器信息。
        TGameServerBase requireCloneCurServerInfo();

        // 获取自己的用户名。
        string getSelfName();

        // 获取是否自己排队。
        bool getIsSelfQueue();


        // 请求发送消息。
        void requireChat(string destUser, string chatContent);

        // 请求自动加入游戏房间。
        void requireAutoJoinRoom();

        // 请求排队加入游戏房间。
        void requireQueueJoinRoom(bool isQuque);

        // 请求退出大厅。
        void requireExitHall();
    }
}
