/*
 * Defines only the value for no special hand, zero, which is also the enum's default.
 */
namespace GameBase
{
    // 特殊牌型（十三水沿用，由服务器的整数转换而来）。
    public enum TSpecialPaiType
    {
        sptNone = 0         // 无特殊牌型
    }
}
