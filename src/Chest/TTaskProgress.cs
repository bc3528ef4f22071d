/*
 * Task progress report; Progress is a string, not a number.
 */
namespace Chest
{
    // 任务进度。
    public struct TTaskProgress
    {
        public string Id;
        public string HintMessage;
        public TTaskState TaskState;
        public string Progress;
    }
}
