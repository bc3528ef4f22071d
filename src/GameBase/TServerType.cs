namespace GameBase
{
    // 服务器类型。
    public enum TServerType
    {
        stGameSvr = 0   // 游戏服务器
    }
}
