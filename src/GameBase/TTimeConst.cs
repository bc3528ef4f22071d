/*
 * Holds time unit constants: seconds per minute, milliseconds per second.
 */
namespace GameBase
{
    // 时间常量。
    public class TTimeConst
    {
        public const long minutes = 60;         // 一分钟的秒数
        public const int csMsPerSec = 1000;     // 一秒的毫秒数
    }
}
