/*
 * Award reply carrying the task Id, hint, award type and Num.
 */
namespace Chest
{
    // 任务奖励。
    public struct TTaskAward
    {
        public string Id;
        public string HintMessage;
        public TTaskAwardType AwardType;
        public int Num;
    }
}
