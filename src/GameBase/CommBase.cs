/*
 * Holds small player-data structs and a base class that ties one CardNetClient, one
 * DispatchMessage and one TNetTimer together. When a network is wanted, initComm builds the timer
 * and client first, then the dispatcher wired to that client, and finally lets the subclass
 * register its handlers. update then drives the timer and dispatches at most one queued message
 * per call, and disableComm and closeComm detach and drop all three objects. Static helpers parse
 * positional string lists into avatar, player, guide and dress-expiry records, throwing on missing
 * indices or bad numbers.
 */
using System.Collections.Generic;

namespace GameBase
{
	public struct TLoginInfo
	{
		public string userName;
		public string password;
		
		public void reset()
		{
			userName = string.Empty;
			password = string.Empty;
		}
	}

	public struct TDressExpiredMessage
	{
		public TAvatarItem avatarItem;
		public bool isFirstExpired;
		public string decription;
		public string targetStoreId;
		
		public void clear()
		{
			avatarItem.clear();
			isFirstExpired = false;
			decription = string.Empty;
			targetStoreId = string.Empty;
		}
		
		/// <summary>
		/// Valid only when the avatar item is not empty; the other fields are not checked.
		/// </summary>
		public bool getIsValid()
		{
			return (false == avatarItem.isEmpty());
		}
	}
	
	public struct TGrade
	{
		public int grade;
		public ulong curExp;
		public ulong upgradeExp;
		
		public void reset()
		{
			grade = 0;
			curExp = 0;
			upgradeExp = 1;
		}
	}

    /// <summary>
    /// These three members are shared state filled in by CommBase. initComm calls registerMsgProcs
    /// only after the dispatcher exists, so implementations can register on m_Dispatcher.
    /// </summary>
    public abstract class IDerivedCommBase
    {
        protected CardNetClient m_Client = null;
        protected DispatchMessage m_Dispatcher = null;
		protected TNetTimer m_Timer = null;
		
		protected abstract void registerMsgProcs();
	}
	
	public abstract class CommBase : IDerivedCommBase, ICommBase, ISendData, INetIODelegate
	{
		protected System.Text.Encoding customCommunicationEncoding = null;
        protected bool m_IsNeedNet = true;
		
		protected CommBase()
		{
		}
		
		/// <summary>
		/// Strings are converted from the default encoding to CommunicationEncoding. Returns false
		/// when there is no client, as after initComm with isNeedNet false, or when the list is
		/// empty or the send fails.
		/// </summary>
		public bool sendData(List<string> strList)
		{
			if (null != m_Client &&
			    m_Client.sendData(GameBase.SysImport.getDefaultEncoding(), this.CommunicationEncoding, strList))
			{
                return true;
			}
			return false;
		}
		
		protected void createNetClient(CardNetClient netCtrl)
		{
			// The old client is detached before it is closed, so it no longer calls back into this
			// object.
			if (null != m_Client)
			{
				m_Client.setDelegate(null);
				m_Client.close();
				m_Client = null;
			}
			
			if (null == netCtrl)
			{
				netCtrl = new CardNetClient();
			}
			m_Client = netCtrl;
			// This object becomes the client's INetIODelegate and receives its network callbacks.
			m_Client.setDelegate(this);
		}

		protected void createDispatcher(DispatchMessage dispatcher, bool isClearDispatcher)
		{
			// The replaced dispatcher is unwired and loses its handlers and channel counts.
			if (null != m_Dispatcher)
			{
                m_Dispatcher.setNetIO(null);
                m_Dispatcher.clear();
				m_Dispatcher = null;
			}
			
			if (null == dispatcher)
			{
				dispatcher = new DispatchMessage();
			}
            else if(true == isClearDispatcher)
            {
                dispatcher.clear();
            }
            
			m_Dispatcher = dispatcher;
            // The encoding is copied once here, so setting CommunicationEncoding later does not
            // reach this dispatcher.
            m_Dispatcher.CommunicationEncoding = this.CommunicationEncoding;
            m_Dispatcher.setNetIO(m_Client);
		}

        protected void createTimer()
        {
            if (null != m_Timer)
            {
                m_Timer.clear();
            }
            m_Timer = new TNetTimer();
        }
		
		public void initComm(CardNetClient netCtrl, DispatchMessage dispatcher, bool isNeedNet, bool isClearDispatcher = true)
		{
            m_IsNeedNet = isNeedNet;
            
            // Timer and client must come before the dispatcher because createDispatcher hands
            // m_Client to it. With isNeedNet false, any existing client and timer stay as they
            // were.
            if (true == isNeedNet)
            {
                this.createTimer();
                this.createNetClient(netCtrl);
            }
			this.createDispatcher(dispatcher, isClearDispatcher);
			// Registration runs last so the handlers land in the dispatcher just created or
			// cleared.
			this.registerMsgProcs();
		}
		
		public bool connectComm(string hostName, int port)
		{
			if (null != m_Client &&
			    null != m_Dispatcher)
			{
				// Returns true once connect has been called; that call reports nothing about
				// whether the connection succeeds.
				m_Client.connect(hostName, port);
				return true;
			}
			else
			{
				return false;
			}
		}

        public virtual void closeComm()
        {
            this.disableComm(true);
        }
		
		/// <summary>
		/// Unlike createDispatcher, this only unwires the dispatcher and does not clear it. With
		/// isNeedToClose false, the client is detached and dropped but its connection is not
		/// closed.
		/// </summary>
		public void disableComm(bool isNeedToClose)
		{
			if (null != m_Dispatcher)
			{
				m_Dispatcher.setNetIO(null);
				m_Dispatcher = null;
			}
            if (null != m_Timer)
            {
                m_Timer.clear();
                m_Timer = null;
            }
			if (null != m_Client)
			{
				m_Client.setDelegate(null);
                if (isNeedToClose)
                {
                    m_Client.close();
                }
				m_Client = null;
			}
		}
		
        public void retainSuperBlockCount()
        {
            if (null != m_Dispatcher)
            {
                m_Dispatcher.retainSuperBlockCount();
            }
        }
        
        public void releaseSuperBlockCount()
        {
            if (null != m_Dispatcher)
            {
                m_Dispatcher.releaseSuperBlockCount();
            }
        }
        
        public void RetainBlockCount(DispatchMessage.TChannel channel)
        {
            if (null != m_Dispatcher)
            {
                m_Dispatcher.RetainBlockCount(channel);
            }
        }

        public void ReleaseBlockCount(DispatchMessage.TChannel channel)
        {
            if( null != m_Dispatcher)
            {
                m_Dispatcher.ReleaseBlockCount(channel);
            }
        }
        
        /// <summary>
        /// Setting null falls back to the SysImport communication encoding.
        /// </summary>
        public System.Text.Encoding CommunicationEncoding
        {
            get
            {
                if( null != this.customCommunicationEncoding)
                {
                    return this.customCommunicationEncoding;
                }
                return GameBase.SysImport.getCommunicationEncoding();
            }
            set
            {
                this.customCommunicationEncoding = value;
            }
        }
        
        public CardNetClient netCtrl
        {
            get { return m_Client;}
        }

        public DispatchMessage dispatcher
        {
            get {return m_Dispatcher;}
        }

        /// <summary>
        /// With a network, one message is handled only when both dispatcher and client exist.
        /// Without one, a single message is taken from the dispatcher's own queue, such as one
        /// added by pushMessage. The message returned through strList is discarded.
        /// </summary>
        public virtual void update(long msElapsed)
        {
            if (this.m_IsNeedNet)
            {
                if (null != m_Timer)
                {
                    m_Timer.update(msElapsed);
                }
				
				if (null != m_Dispatcher && null != m_Client)
				{
					List<string> strList;
					m_Dispatcher.dispatchMessage(true, out strList);
				}
            }
            else
            {
				if (null != m_Dispatcher)
                {
                    List<string> strList;
                    m_Dispatcher.dispatchMessage(false, out strList);
                }
            }
        }

        public virtual void didReceiveNetState(TNetStateInfo netStateInfo)
        {
        }

		/// <summary>
		/// Needs at least five items: index 2 is the category, 3 the combined prefab/mesh/material
		/// key and 4 the remaining time. The item is stored under the lowercased category while its
		/// type keeps the original case. Nothing happens when avatars is null or the list is
		/// shorter, and long.Parse throws on a non-numeric time.
		/// </summary>
		public static void analyzeAvatarInfo(ref TAvatarType avatars, List<string> strList)
		{
			if (avatars != null && strList.Count >= 5)
			{
				string category = strList[2];
				TAvatarItem avatarItem;
				avatarItem = default(TAvatarItem);
				avatarItem.clear();
				avatarItem.type = category;
				TAvatarDefinitions.parseCombineAvatarKey(strList[3], ref avatarItem);
				avatarItem.remainTime = long.Parse(strList[4]);

				avatars.setAvatarItemByCategory(category, avatarItem);
			}
		}

        /// <summary>
        /// Reads fixed positions 1, 2 and 4 to 9, skipping 3, so the list needs at least ten items.
        /// The sex number is cast directly, so any integer passes through unchanged.
        /// </summary>
        public virtual void analyzePlayerBaseInfo(ref TCharacterBase chr, List<string> strList)
        {
            chr.reset();
            chr.m_Name = strList[1];
            chr.m_Sex = (GameBase.TSex)(int.Parse(strList[2]));
            chr.m_Chip = long.Parse(strList[4]);
            chr.m_Grade.grade = int.Parse(strList[5]);
            chr.m_Grade.curExp = ulong.Parse(strList[6]);
            chr.m_Grade.upgradeExp = ulong.Parse(strList[7]);
            chr.m_Region.regionID = strList[8];
            chr.m_Region.regionName = strList[9];
        }

        public static TGuideMessage parseGuideMessage(List<string> strList)
        {
            TGuideMessage guideMessage;
            guideMessage = default(TGuideMessage);
            guideMessage.reset();
            // Needs at least four items, and the type number is cast straight to
            // TGuideMessageType.
            guideMessage.type = (TGuideMessageType)int.Parse(strList[1]);
            guideMessage.message = strList[2];
            guideMessage.targetSceneId = strList[3];
            return guideMessage;
        }

        public static TDressExpiredMessage parseDressExpiredMessage(List<string> strList)
        {
            TDressExpiredMessage dressExpiredMessage;
            dressExpiredMessage = default(TDressExpiredMessage);
            // Needs at least six items. remainTime is set to -1 rather than read from the list.
            dressExpiredMessage.isFirstExpired = GameBase.SysImport.strToBool(strList[1]);
            dressExpiredMessage.avatarItem.clear();
            dressExpiredMessage.avatarItem.type = strList[2];
            TAvatarDefinitions.parseCombineAvatarKey(strList[3], ref dressExpiredMessage.avatarItem);
            dressExpiredMessage.avatarItem.remainTime = -1;
            dressExpiredMessage.decription = strList[4];
            dressExpiredMessage.targetStoreId = strList[5];
            return dressExpiredMessage;
        }
	}
}
