/*
 * Sits between ChestComm and the chest scene. Incoming messages are dropped unless the support
 * flag in the shared TChestData singleton is set. Otherwise the data is written to that singleton
 * first and then passed to the scene, so scene code reading TChestData sees the new values. Scene
 * clicks come back through IChestSceneListener and are packed, sent and logged to analytics.
 * SetSceneDelegate wires both directions; Close undoes them.
 */
using UnityEngine;
using ModelBase;
using GameBase;

namespace Chest
{
    public class ChestController : TModelControllerBase, IChestCommDelegate, IChestSceneListener
    {
        IChestSceneDelegate m_SceneDelegate;
        IMainGameInfo m_MainGameInfo;

        public ChestController(DispatchMessage dispatch, IModelSendData sendListener, IMainGameInfo mainGameInfo) : 
            base(dispatch, sendListener)
        {
            m_MainGameInfo = mainGameInfo;
        }

        #region IChestCommDelegate

        void IChestCommDelegate.didReceivedChestSupport(bool isSuport)
        {
            // This flag gates every other handler, so the support reply must arrive before task
            // messages take effect.
            TChestData.Instance.IsSupport = isSuport;
        }

        //宝箱任务信息
        void IChestCommDelegate.didReceivedTaskInfo(TTaskInfo data)
        {
            if (!TChestData.Instance.IsSupport)
                return;

            TChestData.Instance.UpdateTaskInfo(data);
            if(null != m_SceneDelegate)
                m_SceneDelegate.didReceivedTaskInfo(data);
        }
        //开启任务回传信息
        void IChestCommDelegate.didReceivedOpenTask(TOpenTask data)
        {
            if (!TChestData.Instance.IsSupport)
                return;

            // The opened task goes on to processing; the scene reads progress from the task info it
            // already holds.
            if (SysImport.strIsEqualIgnoreCase(TChestData.Instance.TaskInfo.Id, data.Id))
                TChestData.Instance.TaskInfo.TaskState = TTaskState.tsProcessing;
            if (null != m_SceneDelegate)
                m_SceneDelegate.didReceivedOpenTask(data);
        }
        //任务进度
        void IChestCommDelegate.didReceivedTaskProgress(TTaskProgress data)
        {
            if (!TChestData.Instance.IsSupport)
                return;

            TChestData.Instance.UpdateTaskProgress(data);
            if (null != m_SceneDelegate)
                m_SceneDelegate.didReceivedTaskProgress(data);
        }
        //领取任务奖励信息
        void IChestCommDelegate.didReceivedReceiveAward(TTaskAward data)
        {
            if (!TChestData.Instance.IsSupport)
                return;

            // The award fields are copied whatever task Id the message carries.
            TChestData.Instance.UpdateAward(data);
            if (null != m_SceneDelegate)
                m_SceneDelegate.didReceivedReceiveAward(data);
        }

        //任务过期
        void IChestCommDelegate.didReceivedExpired(TTaskExpired data)
        {
            if (!TChestData.Instance.IsSupport)
                return;

            TChestData.Instance.UpdateTaskExpired(data);
            if (null != m_SceneDelegate)
                m_SceneDelegate.didReceivedExpired(data);
        }

        #endregion

        #region IChestSceneListener

        //点击宝箱
        void IChestSceneListener.SendOpenTask(string taskId)
        {
            m_Comm.SendData(PackChestProtocol.PackOpenTask(taskId));
            ChestGAImport.OpenTask();
        }

        //点确定领取奖励
        void IChestSceneListener.SendReceiveAward(string taskId)
        {
            m_Comm.SendData(PackChestProtocol.PackReceiveAward(taskId));
            ChestGAImport.ReceiveAward();
        }

        #endregion

        protected override TModelCommBase CreateComm()
        {
            // Supplies the ChestComm that SetSceneDelegate later casts m_Comm to.
            return new ChestComm();
        }

        public void SetSceneDelegate(IChestSceneDelegate sceneDelegate)
        {
            Debug.Log("chest SetSceneDelegate");

            m_SceneDelegate = sceneDelegate;
            // Registering this controller as the scene's listener and as the comm delegate closes
            // the loop. Scene clicks reach SendOpenTask and SendReceiveAward, and server messages
            // reach the scene.
            m_SceneDelegate.SetSceneListener(this);
            ((ChestComm)m_Comm).SetDelegate(this);
        }

        public void Close()
        {
            if (null != m_Comm)
            {
                m_Comm.RemoveAllMsgProcs();
                m_Comm.Close();
                m_Comm = null;
            }

            if (null != m_SceneDelegate)
            {
                // Clears the listener on the scene so its clicks no longer reach this controller
                // after Close.
                m_SceneDelegate.SetSceneListener(null);
                m_SceneDelegate = null;
            }
        }

        //游戏是否是支持宝箱的游戏
        public void SendChestSupport()
        {
            // Packs the game sign, the game version, the chest module version and the user name,
            // in that order, after the tag.
            m_Comm.SendData(PackChestProtocol.PackChestSupport(m_MainGameInfo.GetMainGameSign(), 
                                                               m_MainGameInfo.GetMainGameVersion(),
                                                               Chestconfigure.csVersion,
                                                               m_MainGameInfo.GetUserName()));
        }
    }
}
