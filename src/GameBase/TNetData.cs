/*
 * Carries the payload of one received packet together with the time it arrived.
 */
namespace GameBase
{
    // 收到的一个完整数据包。
    public struct TNetData
    {
        public byte[] data;                 // 数据包内容（不含长度头）
        public long receivedTimeTicks;      // 收到的时间（DateTime.Now.Ticks）
    }
}
