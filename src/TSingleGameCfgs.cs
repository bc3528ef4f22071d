// 单机游戏配置。
public struct TSingleGameCfgs
{
    // 游戏随机索引。
    public int gameRandIdx;

    // 桌布索引。
    public int tableIdx;

    // 背景索引。
    public int backIdx;
}
