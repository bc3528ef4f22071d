// 客户端退出游戏房间的类型。
public enum TExitRoomType
{
    // 无。
    ertNone = 0,

    // 被踢出。
    ertKickedOut,

    // 主动退出。
    ertQuit,
    
    // 进入商店。
    ertDressStore,

    // 转服务器。
    ertChangeServer,

    // 重新连接。
    ertRelogin,
    
    // 退出房间。
    ertExitRoom
}
