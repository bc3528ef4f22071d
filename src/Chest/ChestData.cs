/*
 * Holds the client's single copy of chest task state. TChestData is a lazily created singleton
 * whose TaskInfo struct is patched in place by progress, award and expiry updates. Because
 * TTaskInfo is a value type, a reader that copies it sees a snapshot and misses later changes. A
 * task counts as valid only while its Id is non-empty.
 */
using System;
using GameBase;

namespace Chest
{
    public struct TTaskInfo
    {
        public string Id;                           //任务ID
        public string HintMessage;                  //提示信息
        public string Description;                  //任务描述
        public string Progress;                     //任务的开启、任务的进度。当任务完成时为奖励类型翻牌的奖励
        public TTaskState TaskState;                //任务状态
        public TTaskAwardType AwardType;            //奖励类型
        public int AwardNum;                        //奖励个数

        public void Reset()
        {
            Id = string.Empty;                           
            HintMessage = string.Empty;                  
            Description = string.Empty;                  
            Progress = string.Empty;                      
            AwardNum = 0;                        
            AwardType = TTaskAwardType.twtNone;            
            TaskState = TTaskState.tsNone;   
        }

         public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Id); }
        }
    }

    public struct TTaskExpired
    {
        public string Id;                       //超时任务的ID
        public string HintMessage;              //超时提示

        public void Clear()
        {
            Id = string.Empty;                            
            HintMessage = string.Empty;                
        }
    }

    //宝箱数据
    public class TChestData
    {
        public TTaskInfo TaskInfo;
        public TTaskAward TaskAward;

        public bool IsSupport { get; set; }
        public static TChestData Instance
        {
            get
            {
                if (m_ChestData == null)
                    m_ChestData = new TChestData();
 
                return m_ChestData;
            }
        }

        static TChestData m_ChestData;

        //更新任务进度
        public void UpdateTaskProgress(TTaskProgress progress)
        {
            // Progress for any other task Id is ignored; e.g. a message for task B leaves task A's
            // fields untouched.
            if (SysImport.strIsEqualIgnoreCase(TaskInfo.Id, progress.Id))
            {
                TaskInfo.HintMessage = progress.HintMessage;
                TaskInfo.Progress = progress.Progress;
                TaskInfo.TaskState = progress.TaskState;
            }
        }

        public void UpdateAward(TTaskAward info)
        {
            TaskInfo.HintMessage = info.HintMessage;
            TaskInfo.AwardType = info.AwardType;
            TaskInfo.AwardNum = info.Num;
        }

        public void UpdateTaskExpired(TTaskExpired data)
        {
            // Marking the state tsExpired makes ChestScene.didReceivedTaskInfo ignore this task if
            // it is replayed.
            TaskInfo.TaskState = TTaskState.tsExpired;
            TaskInfo.HintMessage = data.HintMessage;
        }

        public void UpdateTaskInfo(TTaskInfo taskInfo)
        {
            // Replaces the whole struct, so fields the message did not carry, such as AwardNum,
            // take their defaults.
            TaskInfo = taskInfo;
        }

        public void ResetTaskInfo()
        {
            TaskInfo.Reset();
        }

        public TTaskState TaskState
        {
            get { return TaskInfo.TaskState; }
        }

        public static void DestroyData()
        {
            // The next Instance access builds a fresh object, with IsSupport false and no valid
            // task.
            m_ChestData = null;
        }

        public bool IsTaskValid
        {
            get { return TaskInfo.IsValid; }
        }
    }
}
