// 场景类型。
public enum TSceneType
{
    // 无。
    stNone = 0,

    // 游戏服务器场景。
    stServerScene,

    // 游戏房间场景。
    stRoomScene,

    // 捏脸场景。
    stAvatarScene
}
