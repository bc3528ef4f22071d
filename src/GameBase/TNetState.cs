namespace GameBase
{
    // 网络状态。除 nsNone、nsConnected 外都是网络错误。
    public enum TNetState
    {
        nsNone = 0,         // 无
        nsConnected,        // 已连接
        nsConnectFailed,    // 连接失败
        nsDisconnected      // 连接断开
    }
}
