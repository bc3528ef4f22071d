/*
 * Server reply to opening a task: task Id and hint text.
 */
namespace Chest
{
    // 开启任务的结果。
    public struct TOpenTask
    {
        public string Id;
        public string HintMessage;
    }
}
