/*
 * Bridges the chest network messages and a single delegate. RegisterAllMsgProcs binds six server
 * message tags on channel ch1 to private handlers. Each handler parses the string list with
 * ParseChestProtocol and forwards the typed result. RemoveAllMsgProcs unbinds the same tags.
 * SetDelegate must be called before messages arrive, because the handlers drop data while the
 * delegate is null.
 */
using System.Collections.Generic;
using GameBase;
using ModelBase;

namespace Chest
{
    /// <summary>
    /// Callback set that the comm layer drives, with one method per server message; ChestController
    /// implements it.
    /// </summary>
    public interface IChestCommDelegate
    {
        void didReceivedChestSupport(bool isSuport);
        //宝箱任务信息
        void didReceivedTaskInfo(TTaskInfo data);
        //开启任务回传信息
        void didReceivedOpenTask(TOpenTask data);
        //任务进度
        void didReceivedTaskProgress(TTaskProgress data);
        //领取任务奖励信息
        void didReceivedReceiveAward(TTaskAward data);
        //任务过期
        void didReceivedExpired(TTaskExpired data);
    }
    

    public class ChestComm : TModelCommBase
    {
        /// <summary>
        /// Single receiver: a later SetDelegate replaces the earlier one, and null stops all
        /// forwarding.
        /// </summary>
        protected IChestCommDelegate m_Delegate;

        public void SetDelegate(IChestCommDelegate commDelegate)
        {
            m_Delegate = commDelegate;
        }

        public override void RegisterAllMsgProcs()
        {
            base.RegisterAllMsgProcs();

            // The tags here must match those in RemoveAllMsgProcs, or a handler stays bound after
            // teardown.
            RegisterMsgProc("<s_Chest_Support>", didReceivedChestSupport, DispatchMessage.TChannel.ch1);
            RegisterMsgProc("<s_Chest_TaskInfo>", didReceivedTaskInfo, DispatchMessage.TChannel.ch1);
            RegisterMsgProc("<s_Chest_Open_Task>", didReceivedOpenTask, DispatchMessage.TChannel.ch1);
            RegisterMsgProc("<s_Chest_Task_Progress>", didReceivedTaskProgress, DispatchMessage.TChannel.ch1);
            RegisterMsgProc("<s_Chest_Receive_Award>", didReceivedReceiveAward, DispatchMessage.TChannel.ch1);
            RegisterMsgProc("<s_Chest_Task_Expired>", didReceivedExpired, DispatchMessage.TChannel.ch1);
        }

        public override void RemoveAllMsgProcs()
        {
            base.RemoveAllMsgProcs();

            RemoveMsgProc("<s_Chest_Support>");
            RemoveMsgProc("<s_Chest_TaskInfo>");
            RemoveMsgProc("<s_Chest_Open_Task>");
            RemoveMsgProc("<s_Chest_Task_Progress>");
            RemoveMsgProc("<s_Chest_Receive_Award>");
            RemoveMsgProc("<s_Chest_Task_Expired>");
        }

        /// <summary>
        /// Every handler has the same signature: the split message fields and the receive time,
        /// which none of these handlers use.
        /// </summary>
        private void didReceivedChestSupport(List<string> strList, long receivedTimeTicks)
        {
            if (null != m_Delegate)
            {
                // Index 0 holds the message tag, so the flag is the first field. Only the exact
                // text "1" counts as supported; e.g. "0" or "true" give false.
                bool isSupport = strList[1] == "1" ;
                m_Delegate.didReceivedChestSupport(isSupport);
            }
        }

        //宝箱任务信息
        private void didReceivedTaskInfo(List<string> strList, long receivedTimeTicks)
        {
            // The field layout for each tag lives in ParseChestProtocol; this handler only
            // forwards the result.
            TTaskInfo taskInfo = ParseChestProtocol.ParseTaskInfo(strList);
            if (null != m_Delegate)
            {
                m_Delegate.didReceivedTaskInfo(taskInfo);
            }
        }

        //开启任务回传信息
        private void didReceivedOpenTask(List<string> strList, long receivedTimeTicks)
        {
            TOpenTask data = ParseChestProtocol.ParseOpenTask(strList);
            if (null != m_Delegate)
            {
                m_Delegate.didReceivedOpenTask(data);
            }
        }
        //任务进度
        private void didReceivedTaskProgress(List<string> strList, long receivedTimeTicks)
        {
            TTaskProgress data = ParseChestProtocol.ParseTaskProgress(strList);
            if (null != m_Delegate)
            {
                m_Delegate.didReceivedTaskProgress(data);
            }
        }
        //领取任务奖励信息
        private void didReceivedReceiveAward(List<string> strList, long receivedTimeTicks)
        {
            TTaskAward data = ParseChestProtocol.ParseTaskAward(strList);
            if (null != m_Delegate)
            {
                m_Delegate.didReceivedReceiveAward(data);
            }
        }

        //任务过期
        private void didReceivedExpired(List<string> strList, long receivedTimeTicks)
        {
            TTaskExpired data = ParseChestProtocol.ParseTaskExpired(strList);
            if (null != m_Delegate)
            {
                m_Delegate.didReceivedExpired(data);
            }
        }
    }
}
