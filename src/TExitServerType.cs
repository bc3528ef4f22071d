// 客户端退出游戏服务器的类型。
public enum TExitServerType
{
    // 无。
    estNone = 0,

    // 返回大厅。
    estQuit,
}
