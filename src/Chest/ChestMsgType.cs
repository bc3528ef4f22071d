/*
 * Tag strings for chest-task messages; the three c_ tags match the requests IChestSceneListener
 * sends, and the six s_ tags match what IChestCommDelegate receives.
 */
namespace Chest
{
    // 宝箱任务的消息类型。
    public static class ChestMsgType
    {
        public const string c_Chest_Support = "<c_Chest_Support>";
        public const string s_Chest_Support = "<s_Chest_Support>";
        /// <summary>
        /// Task info, progress and expiry exist only as s_ tags, with no c_ request here.
        /// </summary>
        public const string s_Chest_TaskInfo = "<s_Chest_TaskInfo>";
        public const string c_Chest_Open_Task = "<c_Chest_Open_Task>";
        public const string s_Chest_Open_Task = "<s_Chest_Open_Task>";
        public const string s_Chest_Task_Progress = "<s_Chest_Task_Progress>";
        public const string c_Chest_Receive_Award = "<c_Chest_Receive_Award>";
        public const string s_Chest_Receive_Award = "<s_Chest_Receive_Award>";
        public const string s_Chest_Task_Expired = "<s_Chest_Task_Expired>";
    }
}
