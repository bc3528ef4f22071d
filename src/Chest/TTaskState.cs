namespace Chest
{
    // 任务状态。
    public enum TTaskState
    {
        // 新任务。
        tsNewTask = 0,

        // 进行中。
        tsProcessing = 1,

        // 已完成。
        tsFinishTask = 2,

        // 已过期。
        tsExpired = 3,

        // 无。
        tsNone = 4
    }
}
