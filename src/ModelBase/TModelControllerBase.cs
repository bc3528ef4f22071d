/*
 * Base controller that builds its communication object through the CreateComm factory inside the
 * constructor. The constructor also wires that object to the dispatch center and send listener and
 * has it register its handlers. Afterwards, block-count calls are passed to that object and
 * outgoing data goes to the listener.
 */
using System.Collections.Generic;
using TChannel = GameBase.DispatchMessage.TChannel;

namespace ModelBase
{
    public abstract class TModelControllerBase : IGameSceneBaseDelegate
    {
        protected TModelCommBase                m_Comm;
        protected GameBase.IModelSendData       m_SendListener;

        protected abstract TModelCommBase CreateComm();

        public TModelControllerBase(GameBase.DispatchMessage dispatch, GameBase.IModelSendData sendListener)
        {
            m_SendListener = sendListener;

            // CreateComm runs from this base constructor, before any subclass constructor body, so
            // an override must not rely on fields the subclass constructor sets.
            m_Comm = CreateComm();

            // Dispatch must be set before RegisterAllMsgProcs, since registration returns false
            // without it.
            m_Comm.SetDispatch(dispatch);
            m_Comm.SetSendListener(sendListener);
            m_Comm.RegisterAllMsgProcs();
        }

        void IGameSceneBaseDelegate.RetainSuperBlockCount()
        {
            m_Comm.RetainSuperBlockCount();
        }

        void IGameSceneBaseDelegate.ReleaseSuperBlockCount()
        {
            m_Comm.ReleaseSuperBlockCount();
        }
 
        protected void SendData(List<string> data)
        {
            if (m_SendListener != null)
            {
                m_SendListener.sendData(GameBase.SysImport.getDefaultEncoding(), GameBase.SysImport.getGB2312Encoding(), data);
            }
        }

        public void RetainBlockCount(TChannel channel)
        {
            m_Comm.RetainBlockCount(channel);
        }

        public void ReleaseBlockCount(TChannel channel)
        {
            m_Comm.ReleaseBlockCount(channel);
        }
    }
}
