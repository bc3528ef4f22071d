namespace Chest
{
    // 任务奖励类型。
    public enum TTaskAwardType
    {
        // 游戏币。
        twtMoney = 0,

        // 经验值。
        twtExprience = 1,

        // 无。
        twtNone = 2
    }
}
