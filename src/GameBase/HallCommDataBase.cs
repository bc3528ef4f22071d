/*
 * Holds the hall's client-side state: the user list, chats, queue and joined-room info, and
 * operation times. The local character and the selected server are read through the entrance
 * database this object points to. initWithEntranceDataBase must run first, because those accessors
 * dereference that reference. Virtual factories let subclasses supply their own room and user
 * types.
 */
using System;

namespace GameBase
{
	[Serializable]
	public class TSceneInitialAnimationInfo
	{
		public string sceneId;
		public string message;

		public TSceneInitialAnimationInfo()
		{
		}

		public void reset()
		{
			sceneId = string.Empty;
			message = string.Empty;
		}
	}

    public class HallCommDataBase
    {
        public EntranceCommDataBase m_EntranceCommDataBase;

        public TCharacterList m_UserList = new TCharacterList();
        public TChatInfoList m_ChatList = new TChatInfoList();
        public TQueueInfo m_QueueInfo;
        public TJoinedGameRoomInfo m_JoinedRoom;
        public int m_Ms_TotalOperationTime;
        public int m_Ms_RemainOperationTime;
        public int m_CurRoomPageIx = -1;

        public void initWithEntranceDataBase(EntranceCommDataBase refCommDataBase)
        {
            m_EntranceCommDataBase = refCommDataBase;
            // Seeds the user list with the local character from the entrance data.
            m_UserList.add(m_EntranceCommDataBase.m_Character);
            m_QueueInfo.reset();
            m_JoinedRoom.reset();
        }

        public string getSelfName()
        {
            return m_EntranceCommDataBase.m_Character.m_Name;
        }

        public TCharacterBase refSelfInfo
        {
            get
            {
                return m_EntranceCommDataBase.m_Character;
            }
        }

        public virtual HallCommDataBase deepCopy()
        {
            return this;
        }

        public TCharacterBase getRefChrByUserName(string userName)
        {
            // Returns null when the name is not found, that is, when indexOf gives -1.
            int idx = m_UserList.indexOf(userName);
            if (idx != -1)
            {
                return m_UserList[idx];
            }
            return null;
        }

        public virtual TGameRoomBase createRoomBase()
        {
            TGameRoomBase roomBase = new TGameRoomBase();
            return roomBase;
        }

		public virtual TCharacterBase createUser()
		{
			TCharacterBase temp = new TCharacterBase();
			// Reset before it is returned, so callers get default field values.
			temp.reset();
			return temp;
		}

        public TGameServerBase curServer
        {
            get
            {
                return m_EntranceCommDataBase.m_SelectedServer;
            }
        }

        public TMoneyType curMoneyType
        {
            get
            {
                return curServer.m_MoneyType;
            }
        }
    }
}
