/*
 * Sits between a HallCommBase and a hall scene. init wires it in as the delegate of both; it then
 * forwards connection events to the scene and passes scene requests on to the connection. There
 * are three ways out: a room join hands the live connection, dispatcher and data to the
 * controller's delegate; requireExitHall closes the connection and passes on only the data; close
 * tears everything down without telling the delegate. Each of them clears m_HallCommBase, after
 * which the request methods do nothing and the getters return defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameBase
{
    public class HallControllerBase :
        IControllerBase,
        IHallCommBaseDelegate,
        IHallSceneBaseDelegate
    {
        public class BroadCasetInitCompletionEvent : UnityEvent<IModelSendData, DispatchMessage>
        {

        }
        /// <summary>
        /// 广播消息，当接收到场景初始化完成。
        /// </summary>
        public BroadCasetInitCompletionEvent OnBroadcastInitCompletion = new BroadCasetInitCompletionEvent();

        protected HallCommBase m_HallCommBase;
        protected IHallSceneBase m_HallSceneBase;
        protected IHallControllerDelegate m_Delegate;

        public void setDelegate(IHallControllerDelegate ctrlDelegate)
        {
            m_Delegate = ctrlDelegate;
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceiveInitCompletion()
        {
            if (OnBroadcastInitCompletion != null)
            {
                // Subscribers receive the connection's network controller, cast to IModelSendData,
                // and its dispatcher; this happens before the scene is told.
                OnBroadcastInitCompletion.Invoke((IModelSendData)m_HallCommBase.netCtrl, m_HallCommBase.dispatcher);
            }
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.didReceiveInitCompletion();
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceiveExitHall(bool isSelfExit, string userName)
        {
            // Only the local player's exit is handled, and only while a scene is attached. The
            // scene is told first, then requireExitHall closes the connection and informs
            // m_Delegate.
            if (isSelfExit && m_HallSceneBase != null)
            {
                m_HallSceneBase.didReceiveExit();
                requireExitHall();
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceiveJoinedRoom(TJoinedGameRoomInfo roomInfo)
        {
            // The connection, dispatcher and data are captured before the hall object is dropped,
            // because they are handed on to m_Delegate with the join flag set to true. Unlike
            // requireExitHall, this path calls disableComm instead of closeComm.
            CardNetClient netClient = null;
            HallCommDataBase commDataBase = null;
            DispatchMessage dispatcher = null;
            if (m_HallCommBase != null)
            {
                m_HallCommBase.retainSuperBlockCount();
                netClient = m_HallCommBase.netCtrl;
                dispatcher = m_HallCommBase.dispatcher;
                commDataBase = m_HallCommBase.cloneDataBase();
                m_HallCommBase.disableComm(false);
                m_HallCommBase = null;
            }
            if (m_HallSceneBase != null)
            {
                // The scene's delegate is cleared before the scene is told to exit, so the scene
                // can no longer call back into this controller.
                m_HallSceneBase.setDelegateBase(null);
                m_HallSceneBase.didReceiveExit();
                m_HallSceneBase = null;
            }
            if (m_Delegate != null)
            {
                // Called last, after both references are cleared, so the delegate sees this
                // controller already detached.
                m_Delegate.didReceiveExitHall(this, true, netClient, dispatcher, commDataBase);
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceivePlayerChat(TChatInfo info)
        {
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.didReceivePlayerChat(info);
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceiveGuideMessageInHall(TGuideMessage msg)
        {
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.didReceiveGuideMessageInHall(msg);
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void updateQueueInfo(TQueueInfo info)
        {
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.updateQueueInfo(info);
            }
        }

        /// <summary>
        /// IHallCommBaseDelegate
        /// </summary>
        public void didReceiveErrInHall(string err)
        {
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.didReceiveErr(err);
            }
        }

        /// <summary>
        /// Returns null when no connection is attached.
        /// </summary>
        public HallCommDataBase requireCloneData()
        {
            if (m_HallCommBase != null)
            {
                return m_HallCommBase.cloneDataBase();
            }
            return null;
        }

        public TCharacterBase requireCloneSelfInfo()
        {
            if (m_HallCommBase != null)
            {
                // Returns a deep copy of the local character, or a freshly reset character when no
                // connection is attached.
                return m_HallCommBase.refDataBase.refSelfInfo.deepCopy();
            }
            TCharacterBase temp = new TCharacterBase();
            temp.reset();
            return temp;
        }

        public TGameServerBase requireCloneCurServerInfo()
        {
            if (m_HallCommBase != null)
            {
                // Returns a deep copy of the selected server, or a freshly reset server object
                // when no connection is attached.
                return m_HallCommBase.refDataBase.m_EntranceCommDataBase.m_SelectedServer.deepCopy();
            }
            TGameServerBase temp = new TGameServerBase();
            temp.reset();
            return temp;
        }

        public string getSelfName()
        {
            if (m_HallCommBase != null)
            {
                return m_HallCommBase.refDataBase.getSelfName();
            }
            return string.Empty;
        }

        public bool getIsSelfQueue()
        {
            // Returns false when no connection is attached.
            return (m_HallCommBase != null && m_HallCommBase.refDataBase.m_QueueInfo.selfIsQueue);
        }

        public void requireChat(string destUser, string chatContent)
        {
            if (m_HallCommBase != null)
            {
                m_HallCommBase.requireChat(destUser, chatContent);
            }
        }

        public void requireAutoJoinRoom()
        {
            if (m_HallCommBase != null)
            {
                m_HallCommBase.requireAutoJoinRoom();
            }
        }

        public void requireQueueJoinRoom(bool isQuque)
        {
            if (m_HallCommBase != null)
            {
                m_HallCommBase.requireQueueJoinRoom(isQuque);
            }
        }

        public void requireExitHall()
        {
            HallCommDataBase cloneData = null;
            if (m_HallCommBase != null)
            {
                // The data is captured before closeComm. The delegate then gets only this data,
                // with a null connection and dispatcher and the join flag set to false.
                cloneData = m_HallCommBase.cloneDataBase();
                m_HallCommBase.closeComm();
                m_HallCommBase = null;
            }
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.setDelegateBase(null);
                m_HallSceneBase = null;
            }
            if (m_Delegate != null)
            {
                m_Delegate.didReceiveExitHall(this, false, null, null, cloneData);
            }
        }

        public void close()
        {
            // Tears down the same way as requireExitHall, but without informing m_Delegate.
            if (m_HallCommBase != null)
            {
                m_HallCommBase.closeComm();
                m_HallCommBase = null;
            }
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.setDelegateBase(null);
                m_HallSceneBase = null;
            }
        }

        public void signIn()
        {
            if (m_HallCommBase != null)
            {
                m_HallCommBase.signIn();
            }
        }

        /// <summary>
        /// Advances the connection first, then the scene, by the same elapsed milliseconds.
        /// </summary>
        public override void update(long msElapsed)
        {
            if (m_HallCommBase != null)
            {
                m_HallCommBase.update(msElapsed);
            }
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.update(msElapsed);
            }
        }

        public void init(CommBase commBase, IHallSceneBase sceneBase)
        {
            // The cast throws if commBase is not a HallCommBase; a null commBase leaves the
            // controller without a connection.
            m_HallCommBase = (HallCommBase)commBase;
            m_HallSceneBase = sceneBase;
            if (m_HallCommBase != null)
            {
                m_HallCommBase.setDelegateBase(this);
            }
            if (m_HallSceneBase != null)
            {
                m_HallSceneBase.setDelegateBase(this);
            }
        }
    }
}
