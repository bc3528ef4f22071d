/*
 * Base for a game's communication layer. It holds the dispatch center that routes incoming
 * messages to handler methods, and the listener that sends outgoing string lists. Subclasses
 * register their handlers in RegisterAllMsgProcs, which needs SetDispatch to have been called
 * first. Every forwarding method does nothing while its target is unset.
 */
using System.Collections.Generic;
using TChannel = GameBase.DispatchMessage.TChannel;
using TMessageProc = GameBase.DispatchMessage.TMessageProc;

namespace ModelBase
{
    public class TModelCommBase
    {
        protected GameBase.DispatchMessage   m_Dispatch;          // system message center
        
        protected GameBase.IModelSendData    m_SendListener;      // listener of send string message 
        
        public TModelCommBase() 
        { }

        public void SetDispatch(GameBase.DispatchMessage dispatch)
        {
            m_Dispatch = dispatch;
        }
        
        public void SetSendListener(GameBase.IModelSendData listener)
        {
            m_SendListener = listener;
        }

        public void Close()
        { }

        /// <summary>
        /// Passes both the default and the GB2312 encodings from SysImport to the listener; the
        /// data is dropped without error when no listener is set.
        /// </summary>
        public void SendData(List<string> data)
        {
            if (m_SendListener != null)
            {
                m_SendListener.sendData(GameBase.SysImport.getDefaultEncoding(), GameBase.SysImport.getGB2312Encoding(), data);
            }
        }

        /// <summary>
        /// Retain and Release are only forwarded here; the per-channel counts themselves live in
        /// the dispatch center.
        /// </summary>
        public void ReleaseBlockCount(TChannel channel)
        {
            if (m_Dispatch != null)
            {
                m_Dispatch.ReleaseBlockCount(channel);
            }
        }

        public void RetainBlockCount(TChannel channel)
        {
            if (m_Dispatch != null)
            {
                m_Dispatch.RetainBlockCount(channel);
            }
        }

        public void ReleaseSuperBlockCount()
        {
            if (m_Dispatch != null)
            {
                m_Dispatch.releaseSuperBlockCount();
            }
        }

        public void RetainSuperBlockCount()
        {
            if (m_Dispatch != null)
            {
                m_Dispatch.retainSuperBlockCount();
            }
        }

        /// <summary>
        /// Returns false without registering when no dispatch is set; otherwise returns what the
        /// dispatch center reports. Handlers go to chDefault unless a channel is given.
        /// </summary>
        protected bool RegisterMsgProc(string messageID, TMessageProc msgProc, TChannel channel = TChannel.chDefault)
        {
            if (m_Dispatch == null) return false;
            return m_Dispatch.registerMsgProc(messageID, msgProc, channel);
        }

        protected bool RemoveMsgProc(string messageID)
        {
            if (m_Dispatch == null) return false;
            return m_Dispatch.removeMsgProc(messageID);
        }

        /// <summary>
        /// Empty here; the override in TGameCommBase calls base and then registers its own
        /// handlers.
        /// </summary>
        public virtual void RegisterAllMsgProcs()
        { }

        public virtual void RemoveAllMsgProcs()
        { }
    }
}
