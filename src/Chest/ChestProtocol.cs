/*
 * Converts between chest messages and string lists whose first entry is the message tag. The
 * parsers read fields by fixed position starting at index 1, so a field added or reordered in a
 * message must be matched here. PackChestProtocol builds outgoing lists the same way, tag first.
 */
using System;
using System.Collections.Generic;
using GameBase;

namespace Chest
{
	public class ParseChestProtocol
	{
        public static TOpenTask ParseOpenTask(List<string> strList)
        {
            return new TOpenTask()
            {
                Id = strList[1],
                HintMessage = strList[2]
            };
        }

        public static TTaskInfo ParseTaskInfo(List<string> strList)
        {
            // Numeric fields go through Int32.Parse, which throws on non-numeric text, and
            // out-of-range numbers still cast to the enums. AwardNum is not carried, so it stays
            // 0.
            return new TTaskInfo()
            {
                Id = strList[1],
                HintMessage = strList[2],
                Description = strList[3],
                TaskState = (TTaskState)Int32.Parse(strList[4]),
                Progress = strList[5],
                AwardType = (TTaskAwardType)Int32.Parse(strList[6])
           };
        }

        public static TTaskProgress ParseTaskProgress(List<string> strList)
        {
            // Example: tag, "t1", "hint", "2", "3/10" gives Id t1, TaskState (TTaskState)2 and
            // Progress "3/10". Here the state comes before the progress, unlike in task info.
            return new TTaskProgress()
            {
                Id = strList[1],
                HintMessage = strList[2],
                TaskState = (TTaskState)Int32.Parse(strList[3]),
                Progress = strList[4]
           };
        }

        public static TTaskAward ParseTaskAward(List<string> strList)
        {
            // Num is the fourth field; ChestScene shows it with a leading plus sign.
            return new TTaskAward()
            {
                Id = strList[1],
                HintMessage = strList[2],
                AwardType = (TTaskAwardType)Int32.Parse(strList[3]),
                Num = Int32.Parse(strList[4])
            };
        }

        public static TTaskExpired ParseTaskExpired(List<string> strList)
        {
            return new TTaskExpired()
            {
                Id = strList[1],
                HintMessage = strList[2]
           };
        }
    }

    public class PackChestProtocol
    {
        private static List<string> PackProtocol(params string[] items)
        {
            // Items are added in argument order, so the tag passed first lands at index 0.
            List<string> strList = new List<string>();
            strList.AddRange(items);

            return strList;
        }

        public static List<string> PackChestSupport(string mainGameSign, string mainGameVersion, string chestVersion, string userName)
        {
            return PackProtocol("<c_Chest_Support>", mainGameSign, mainGameVersion, chestVersion, userName);
        }

        public static List<string> PackOpenTask(string taskId)
        {
            return PackProtocol("<c_Chest_Open_Task>", taskId);
        }

        public static List<string> PackReceiveAward(string taskId)
        {
            return PackProtocol("<c_Chest_Receive_Award>", taskId);
        }
    }
}
