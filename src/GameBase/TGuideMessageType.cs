namespace GameBase
{
    // 引导消息类型（服务器以整数发送）。
    public enum TGuideMessageType
    {
        gmNone = 0,         // 无
        gmInGame,           // 游戏内引导
        gmRechargeGuide     // 充值引导
    }
}
