namespace GameBase
{
    // 聊天类型。
    public enum TChatType
    {
        ctCommon = 0,   // 普通
        ctSystem,       // 系统
        ctConsortia,    // 公会
        ctGroup         // 群组
    }
}
