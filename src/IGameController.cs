using GameBase;

// 各种类型的GameController的公共接口
public interface IGameController
{
    // 向服务器发送聊天信息。
    void requestToChat(string chatContent);

    // 向服务器取消排队。
    void requestToDequeueInRoom();

    // 向服务器退出游戏房间。
    void requestToExitGameRoom();

    // 向服务器申请切换服务器。
    void requestToChangeServer(string targetServerId);

    // 服务器登陆完成（得到登陆结果）。
    void didLoginEntranceCompletion(TLoginResult result, string info,
                                     TDressExpiredMessage dressExpiredMessage);

    // 收到退出游戏房间。
    void didReceiveExitOnlineGameRoom(TExitRoomType exitType);

    // 获取当前网络客户端的排队状态。
    bool isQueuingGame { get; }

    // 获取当前网络客户端EntranceCommData的拷贝。
    EntranceCommDataBase cloneEntranceData { get; }

    // 创建联网的GameController。
    void creatOnlineGameController(string playerName, string password);

    // 加载游戏房间场景。
    void loadGameRoomScene();

    // 加载游戏服务器场景。
    void loadGameServerScene();
}
