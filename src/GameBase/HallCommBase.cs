/*
 * Runs the client side of the hall connection: it maps hall server messages to handlers that
 * update a HallCommDataBase and report to an IHallCommBaseDelegate, and it sends login, chat, room
 * and queue requests. The expected order is initCustomInfosWithEntranceDataBase to create the data
 * and start the keep-alive timer, then signIn to connect. Once the connection reports connected,
 * didReceiveNetState sends the login and arms a 20-second timeout that didReceiveLogonMsg cancels.
 * Added listeners register their own message handlers ahead of the hall's and receive the same
 * data object. Each incoming message arrives as a list of strings whose fields the handlers read
 * by position, starting at index 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace GameBase
{
    /// <summary>
    /// 子娱乐场
    /// </summary>
	public class HallCommBase :
        CommBase
    {
        /// <summary>
        /// Receiver of hall events; set by setDelegateBase and cleared by closeComm, so every
        /// callback to it is null-checked first.
        /// </summary>
        protected IHallCommBaseDelegate m_DelegateBase;
        /// <summary>
        /// Created by initCustomInfosWithEntranceDataBase; signIn and the message handlers read it
        /// without a null check, so it must exist before a connection is made or a message arrives.
        /// </summary>
        protected HallCommDataBase m_CommDataBase;
        /// <summary>
        /// Extension handlers; each registers its own message procs in registerMsgProcs and is
        /// given m_CommDataBase when that object is created.
        /// </summary>
        protected List<IHallComListener> m_Listeners = new List<IHallComListener>();
        /// <summary>
        /// Single route for reporting errors to the delegate; the error is dropped silently when no
        /// delegate is set, for example after closeComm.
        /// </summary>
        protected void processErr(string err)
        {
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveErrInHall(err);
            }
        }

        protected void didReceiveLogonMsg(List<string> strList, long receivedTimeTicks)
        {
            // Cancels the 20000 ms logon timeout armed in didReceiveNetState, whatever the reply
            // says, so didReceiveTimeOut cannot also fire for this logon.
            m_Timer.unregisterMsg("<ch_Logon>");
            // Lower-casing makes the check case-insensitive: "Success" and "SUCCESS" both count as
            // success, and any other value reports csUnknownError.
            string flag = strList[1].ToLower();
            switch (flag)
            {
                case "success":
                    {
                        break;
                    }
                default:
                    {
                        processErr(GameMsgBase.csUnknownError);
                        break;
                    }
            }
        }

        protected void didReceiveRefreshServerInfo(List<string> strList, long receivedTimeTicks)
        {
            // Field 1 is the server name and field 2 the multiple, parsed as UInt64 (which throws
            // on non-numeric text). Both are written into the entrance database's selected server,
            // because curServer returns that object.
            m_CommDataBase.curServer.m_ServerName = strList[1];
            m_CommDataBase.curServer.m_Multiple = UInt64.Parse(strList[2]);

        }

        protected virtual void didReceiveUserInfo(List<string> strList, long receivedTimeTicks)
        {
            // Builds a fresh character from the message instead of updating the existing entry,
            // then copies across the avatar already stored under the same name (field 1), since
            // avatar data is filled in by the separate <sh_Avatar_Item> messages.
            TCharacterBase tempUser = new TCharacterBase();
            analyzePlayerBaseInfo(ref tempUser, strList);
            TCharacterBase user = m_CommDataBase.getRefChrByUserName(strList[1]);
            if (user != null)
            {
                tempUser.m_Avatar.assign(user.m_Avatar);
            }
            m_CommDataBase.m_UserList.add(tempUser);
        }

        protected void didReceiveAvatarStart(List<string> strList, long receivedTimeTicks)
        {
        }

        protected void didReceiveAvatarItem(List<string> strList, long receivedTimeTicks)
        {
            // Avatar items for users who are not yet in the list are ignored; a found entry's
            // avatar is updated in place through the ref argument.
            TCharacterBase user = m_CommDataBase.getRefChrByUserName(strList[1]);
            if (user != null)
            {
                CommBase.analyzeAvatarInfo(ref user.m_Avatar, strList);
            }
        }

        protected void didReceiveAvatarEnd(List<string> strList, long receivedTimeTicks)
        {
        }

        protected void didReceiveUsersNames(List<string> strList, long receivedTimeTicks)
        {
            // Names start at index 1, as in every handler. Only names missing from the list get a
            // blank entry from createUser: for fields [tag, a, b] with a already listed, only b is
            // added and a's data is left untouched.
            for (int i = 1; i < strList.Count; ++i)
            {
                TCharacterBase user = m_CommDataBase.m_UserList.findByName(strList[i]);
                if (user == null)
                {
                    user = m_CommDataBase.createUser();
                    user.m_Name = strList[i];
                    m_CommDataBase.m_UserList.add(user);
                }
            }
        }

        protected void didReceiveClearUsers(List<string> strList, long receivedTimeTicks)
        {
            // Keeps only the local player's own entry. It is deep-copied before clear() so its
            // data survives the clear; if the local player is not in the list, the list is simply
            // emptied.
            TCharacterBase self = m_CommDataBase.m_UserList.findByName(m_CommDataBase.getSelfName());
            if (self != null)
            {
                TCharacterBase copy = self.deepCopy();
                m_CommDataBase.m_UserList.clear();
                m_CommDataBase.m_UserList.add(copy);
            }
            else
            {
                m_CommDataBase.m_UserList.clear();
            }
        }

        protected void didReceiveInitCompletion(List<string> strList, long receivedTimeTicks)
        {
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveInitCompletion();
            }
        }

        protected void didReceiveUserLeave(List<string> strList, long receivedTimeTicks)
        {
            // The name match ignores case. When the leaving user is the local player, the whole
            // connection is closed instead of removing a list entry.
            bool isSelf = SysImport.strIsEqualIgnoreCase(strList[1], m_CommDataBase.getSelfName());
            IHallCommBaseDelegate delegateBase = m_DelegateBase; // closeComm 会清掉 m_DelegateBase
            if (isSelf)
            {
                closeComm();
            }
            else
            {
                m_CommDataBase.m_UserList.deleteUserByName(strList[1]);
            }
            // Uses the saved reference, so the delegate still learns of a self exit even though
            // closeComm has already cleared m_DelegateBase.
            if (delegateBase != null)
            {
                delegateBase.didReceiveExitHall(isSelf, strList[1]);
            }
        }

        protected void didReceivePlayerChat(List<string> strList, long receivedTimeTicks)
        {
            // Fields: [1] sender, [2] receiver, [3] text, [4] chat type as an integer (int.Parse
            // throws on non-numeric text). The chat is stored in m_ChatList before the delegate is
            // told.
            TChatInfo chatInfo = new TChatInfo();
            chatInfo.reset();
            chatInfo.m_SrcName = strList[1];
            chatInfo.m_DestName = strList[2];
            chatInfo.m_Content = strList[3];
            chatInfo.m_Type = TChatInfo.intToChatType(int.Parse(strList[4]));
            chatInfo.m_ReceivedTimeTicks = receivedTimeTicks;
            m_CommDataBase.m_ChatList.add(chatInfo);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceivePlayerChat(chatInfo);
            }
        }

        protected void didReceiveSelfJoinRoom(List<string> strList, long receivedTimeTicks)
        {
            // Only a join by the local player (field 2, compared case-insensitively) is recorded;
            // joins by others are ignored. The other fields are [1] room name, [3] seat index and
            // [4] game-started flag.
            if (SysImport.strIsEqualIgnoreCase(m_CommDataBase.getSelfName(), strList[2]))
            {
                m_CommDataBase.m_JoinedRoom.roomName = strList[1];
                m_CommDataBase.m_JoinedRoom.seatIdx = int.Parse(strList[3]);
                m_CommDataBase.m_JoinedRoom.gameStarted = SysImport.strToBool(strList[4]);

                if (m_DelegateBase != null)
                {
                    m_DelegateBase.didReceiveJoinedRoom(m_CommDataBase.m_JoinedRoom);
                }
            }
        }

        protected void didRefreshQueuePlayerCount(List<string> strList, long receivedTimeTicks)
        {
        }
         
        protected void didRefreshMyQueueInfo(List<string> strList, long receivedTimeTicks)
        {
            // Only the self-queued flag is taken from the message, but the delegate is handed the
            // whole queue info object.
            m_CommDataBase.m_QueueInfo.selfIsQueue = SysImport.strToBool(strList[1]);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.updateQueueInfo(m_CommDataBase.m_QueueInfo);
            }
        }

        protected void didReceiveQueueMatchCompletion(List<string> strList, long receivedTimeTicks)
        {
            // The match-completion flag is only ever set to true in this class, never cleared.
            m_CommDataBase.m_QueueInfo.isMatchCompletion = true;
            if (m_DelegateBase != null)
            {
                m_DelegateBase.updateQueueInfo(m_CommDataBase.m_QueueInfo);
            }
        }

        protected void didReceiveGameTax(List<string> strList, long receivedTimeTicks)
        {
            // The tax is stored on the selected server object, which is shared with the entrance
            // database.
            m_CommDataBase.curServer.m_Tax = int.Parse(strList[1]);
        }

        protected void didReceiveApplyTestDelay(List<string> strList, long receivedTimeTicks)
        {
        }

        protected void didReceiveTotalOperationTime(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.m_Ms_TotalOperationTime = int.Parse(strList[1]);
        }

        protected void didReceiveRemainOperationTime(List<string> strList, long receivedTimeTicks)
        {
            // Subtracts the time the message has waited since it was received. For example, field
            // 2 = 5000 ms received 120 ms ago gives 4880; a wait of 6000 ms would give -1000,
            // which is clamped to 0 below. The value comes from field 2, not field 1.
            int msElapsed = (int)SysImport.ticksRoundToMilliseconds(DateTime.Now.Ticks - receivedTimeTicks);
            m_CommDataBase.m_Ms_RemainOperationTime = int.Parse(strList[2]) - msElapsed;
            if (m_CommDataBase.m_Ms_RemainOperationTime < 0)
            {
                m_CommDataBase.m_Ms_RemainOperationTime = 0;
            }
        }

        protected void didReceiveGuideMessage(List<string> strList, long receivedTimeTicks)
        {
            TGuideMessage msg = parseGuideMessage(strList);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGuideMessageInHall(msg);
            }
        }

        protected void didReceiveErrorFromServer(List<string> strList, long receivedTimeTicks)
        {
            // Builds the error text from the fields starting at index 1 via strListToString and
            // reports it through the same path as a local error.
            processErr(GameBaseFuncs.strListToString(strList, 1, string.Empty));
        }

        protected override void registerMsgProcs()
        {
            // Nothing is registered when there is no dispatcher. Listener procs are registered
            // before the hall's own.
            if (m_Dispatcher != null)
            {
                // listeners procs
                foreach(IHallComListener listener in m_Listeners)
                {
                    listener.registerMsgProcs(m_Dispatcher);
                }

                // hall procs

                m_Dispatcher.registerMsgProc("<sh_Logon>", new DispatchMessage.TMessageProc(didReceiveLogonMsg), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<s_Error>", new DispatchMessage.TMessageProc(didReceiveErrorFromServer), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Guide_Msg>", new DispatchMessage.TMessageProc(didReceiveGuideMessage), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shRefreshServerInfo, new DispatchMessage.TMessageProc(didReceiveRefreshServerInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shRefreshUser, new DispatchMessage.TMessageProc(didReceiveUserInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_Start>", new DispatchMessage.TMessageProc(didReceiveAvatarStart), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_Item>", new DispatchMessage.TMessageProc(didReceiveAvatarItem), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_End>", new DispatchMessage.TMessageProc(didReceiveAvatarEnd), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shRefreshUserNames, new DispatchMessage.TMessageProc(didReceiveUsersNames), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shClearUsers, new DispatchMessage.TMessageProc(didReceiveClearUsers), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shInitCompletion, new DispatchMessage.TMessageProc(didReceiveInitCompletion), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shUserLeave, new DispatchMessage.TMessageProc(didReceiveUserLeave), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shPlayerChat, new DispatchMessage.TMessageProc(didReceivePlayerChat), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shSelfJoinRoom, new DispatchMessage.TMessageProc(didReceiveSelfJoinRoom), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shQueuePlayerCount, new DispatchMessage.TMessageProc(didRefreshQueuePlayerCount), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shSelfQueueInfo, new DispatchMessage.TMessageProc(didRefreshMyQueueInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shQueueCompletion, new DispatchMessage.TMessageProc(didReceiveQueueMatchCompletion), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shGameTax, new DispatchMessage.TMessageProc(didReceiveGameTax), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shApplyDelay, new DispatchMessage.TMessageProc(didReceiveApplyTestDelay), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shTotalOperationTime, new DispatchMessage.TMessageProc(didReceiveTotalOperationTime), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc(HallServerMsgType.shRemainOperationTime, new DispatchMessage.TMessageProc(didReceiveRemainOperationTime), DispatchMessage.TChannel.chDefault);
            }
        }

        protected void testConnectionAlive(string msgId, out bool mustRemove)
        {
            // Timer callback for <ch_Living>: sends a connection-alive message and keeps its timer
            // entry registered by setting mustRemove to false.
            mustRemove = false;
            List<string> strList = HallClientMsgFormat.formatTestConnectionAlive();
            sendData(strList);
        }

        protected void didReceiveTimeOut(string msgId, out bool mustRemove)
        {
            // Logon timeout callback: asks the timer to remove its entry, so csTimeOut is reported
            // only once.
            mustRemove = true;
            processErr(GameMsgBase.csTimeOut);
        }

        public void setDelegateBase(IHallCommBaseDelegate delegateBase)
        {
            // Passing null stops all delegate callbacks.
            m_DelegateBase = delegateBase;
        }

        public override void closeComm()
        {
            // The delegate is cleared before base.closeComm, so no hall callbacks reach it during
            // or after the close.
            setDelegateBase(null);
            base.closeComm();
        }

        public override void didReceiveNetState(TNetStateInfo netStateInfo)
        {
            // On connect, sends the login info from the entrance data and arms a 20000 ms timeout
            // that didReceiveLogonMsg cancels.
            if (netStateInfo.state == TNetState.nsConnected)
            {
                List<string> retList = HallClientMsgFormat.formatLoginInfos(m_CommDataBase.m_EntranceCommDataBase.m_LoginInfo);
                sendData(retList);
                m_Timer.registerMsg("<ch_Logon>", new TNetTimer.TTimeOutProc(didReceiveTimeOut), 20000);
            }

            // Every state other than nsNone and nsConnected is reported as an error, using its
            // info text.
            if (netStateInfo.state != TNetState.nsNone && netStateInfo.state != TNetState.nsConnected)
            {
                processErr(netStateInfo.info);
            }
        }

        public void initCustomInfosWithEntranceDataBase(EntranceCommDataBase commDataBase)
        {
            // Replaces any earlier data object. Only listeners already added receive it here;
            // addListener does not pass it on, so listeners must be added before this call.
            m_CommDataBase = new HallCommDataBase();
            m_CommDataBase.initWithEntranceDataBase(commDataBase);
            foreach(IHallComListener listener in m_Listeners)
            {
                listener.setCommData(m_CommDataBase);
            }
            // Arms the keep-alive timer with the configured interval; testConnectionAlive sends
            // the alive message when it fires.
            m_Timer.registerMsg("<ch_Living>", new TNetTimer.TTimeOutProc(testConnectionAlive), TOnlineGameInfos.instance().msActivityConnectionTime);
        }

        public void signIn()
        {
            // Connects to the selected server's host and port; once connected, didReceiveNetState
            // continues with the login.
            m_Client.connect(m_CommDataBase.curServer.m_HostName, m_CommDataBase.curServer.m_Port);
        }

        public HallCommDataBase cloneDataBase()
        {
            // Returns null before initCustomInfosWithEntranceDataBase has run; otherwise returns
            // whatever the data object's deepCopy returns.
            if (m_CommDataBase != null)
            {
                return m_CommDataBase.deepCopy();
            }
            return null;
        }

        public HallCommDataBase refDataBase
        {
            get
            {
                // Returns the live data object, not a copy.
                return m_CommDataBase;
            }
        }

        public void requireChat(string destUser, string chatContent)
        {
            // This and the other request methods send nothing when there is no client.
            if (m_Client != null)
            {
                List<string> strList = HallClientMsgFormat.formatRequireChat(destUser, chatContent);
                sendData(strList);
            }
        }

        public bool addListener(IHallComListener listener)
        {
            // Rejects null and duplicates, and returns true only when the listener is added. A
            // listener added after registerMsgProcs has run does not get its procs registered by
            // that call.
            if (listener != null && m_Listeners.IndexOf(listener) < 0)
            {
                m_Listeners.Add(listener);
                return true;
            }
            return false;
        }

        public void completeScenesAnimation()
        {
            if (m_Client != null)
            {
                List<string> strList = HallClientMsgFormat.formatCompleteScenesAnimation();
                sendData(strList);
            }
        }

        public void requireAutoJoinRoom()
        {
            if (m_Client != null)
            {
                List<string> strList = HallClientMsgFormat.formatRequireAutoJoinRoom();
                sendData(strList);
            }
        }

        public void requireQueueJoinRoom(bool isQuque)
        {
            if (m_Client != null)
            {
                List<string> strList = HallClientMsgFormat.formatRequireQueueJoinRoom(isQuque);
                sendData(strList);
            }
        }


    }
}
