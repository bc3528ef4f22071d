/*
 * Declares a player's room state, converted from the server's integer.
 */
namespace GameBase
{
    // 房间中玩家的状态（由服务器的整数转换而来）。
    public enum TUserState
    {
        dtNormal = 0        // 正常
    }
}
