namespace GameBase
{
    // 游戏服务器的状态。
    public enum TGameServerState
    {
        gstLock = 0,    // 锁定
        gstUnlock       // 未锁定
    }
}
