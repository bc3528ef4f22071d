/*
 * Keeps a client's view of a game room in step with the server. Server messages are dispatched by
 * tag to handlers that read positional string fields, update the shared RoomCommDataBase and then
 * notify an optional IRoomCommBaseDelegate. Outgoing requests are built with the message format
 * helpers and sent through sendData. initCommData must run before room messages are dispatched,
 * because most handlers use m_CommDataBase without a null check. update drives the timer, the
 * delay tester and the dispatcher on each frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
	/// <summary>
	/// Room-level network handler on top of CommBase. Registered listeners get their own message
	/// registrations and a reference to the room data, and the delegate receives UI notifications.
	/// </summary>
	public class RoomCommBase : CommBase
	{
        /// <summary>
        /// Target of every UI notification. Each call site checks it for null, so handlers still
        /// update room data when it is not set.
        /// </summary>
        protected IRoomCommBaseDelegate m_DelegateBase = null;
        /// <summary>
        /// Room state shared by all handlers. Set by initCommData; most handlers and several public
        /// methods dereference it without checking, so it must be set before messages are
        /// dispatched.
        /// </summary>
        protected RoomCommDataBase m_CommDataBase = null;
        /// <summary>
        /// Armed with thresholds and a callback in didReceiveNetState, advanced in update and reset
        /// whenever update dispatches a message.
        /// </summary>
        protected TestNetDelay m_TestNetDelay = new TestNetDelay();
        /// <summary>
        /// Extra handlers that register their own message procs and receive the room data.
        /// addListener keeps entries unique and non-null.
        /// </summary>
        protected List<IRoomComListener> m_Listeners = new List<IRoomComListener>();

        public RoomCommBase()
        {
        }

        /// <summary>
        /// Routes error text to the delegate's didReceiveRoomError; with no delegate the error is
        /// dropped.
        /// </summary>
        protected void processErr(string err)
        {
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveRoomError(err);
            }
        }

        /// <summary>
        /// Records a chat line in m_ChatList and, when a delegate is set, forwards it only if the
        /// sender is not a viewer. System messages (ctSystem) are always forwarded. The entry is
        /// stored whether or not it is forwarded.
        /// </summary>
        protected void processChat(string srcName, string destName, string content, TChatType ct,
            long receivedTimeTicks)
        {
            TChatInfo chatInfo = new TChatInfo();
            chatInfo.reset();
            chatInfo.m_SrcName = srcName;
            chatInfo.m_DestName = destName;
            chatInfo.m_Content = content;
            chatInfo.m_Type = ct;
            chatInfo.m_ReceivedTimeTicks = receivedTimeTicks;
            // System messages are posted with an empty sender, so the seat lookup is skipped and
            // m_SrcSeatIndex keeps the value set by reset.
            if (!string.IsNullOrEmpty(srcName))
            {
                chatInfo.m_SrcSeatIndex = m_CommDataBase.getSeatIdx(srcName);
            }
            m_CommDataBase.m_ChatList.add(chatInfo);
            bool isSrcPlayer = true;
            // For player chat the viewer test uses the sender's seat, so a chat from a viewer seat
            // is stored but not shown.
            if(ct != TChatType.ctSystem)
            {
                isSrcPlayer = !m_CommDataBase.getIsViewer(chatInfo.m_SrcSeatIndex);
            }
            if (m_DelegateBase != null)
            {
                if (isSrcPlayer)
                {
                    m_DelegateBase.didReceiveChat(chatInfo);
                }
            }
        }

        /// <summary>
        /// Sends the delegate the deepCopy of every occupied seat from 0 up to minPlayerCount - 1.
        /// </summary>
        protected void processUpdateAllUserInfos()
        {
            if (m_DelegateBase != null)
            {
                List<TGameRoomCharacter> userList = new List<TGameRoomCharacter>();
                // Empty seats are skipped, so list positions need not match seat indices. For
                // example, with minPlayerCount 3 and only seats 0 and 2 occupied, the list has two
                // entries and seat 2's player is at position 1.
                for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; ++i )
                {
                    TGameRoomCharacter chr = m_CommDataBase.getPlayerInfoBySeatIdx(i);
                    if (chr != null)
                    {
                        userList.Add((TGameRoomCharacter)chr.deepCopy());
                    }
                }
                m_DelegateBase.updateAllUserInfo(userList);
            }
        }

        /// <summary>
        /// Field 2 carries the game id.
        /// </summary>
        protected void didReceiveGameID(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.m_GameID = strList[2];
        }

        /// <summary>
        /// Handles "&lt;sg_Swap_Room&gt;": field 2 is the new room name and field 3 is the new seat
        /// index. Other players are cleared and the game restarted before self is moved from the
        /// old seat to the new one. A system chat line naming both rooms is then posted, and the
        /// delegate is notified.
        /// </summary>
        protected void didReceiveChangeRoom(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.clearOtherPlayersInRoom();
            m_CommDataBase.restartGame();
            // The old name and seat are read before being overwritten; both the chat text and
            // playerChangeSeatIdx need the previous values.
            string preRoomName = m_CommDataBase.m_RoomName;
            string newRoomName = strList[2];
            m_CommDataBase.m_RoomName = newRoomName;
            int preSeatIdx = m_CommDataBase.m_SeatIdx;
            // Int32.Parse throws on a non-numeric field, so a malformed message stops the handler
            // after the room name has already changed.
            int newSeatIdx = Int32.Parse(strList[3]);
            m_CommDataBase.m_SeatIdx = newSeatIdx;
            m_CommDataBase.playerChangeSeatIdx(preSeatIdx, newSeatIdx);
            processChat(string.Empty, string.Empty,
                string.Format(GameMsgBase.csChangeRoomDesc, preRoomName, newRoomName),
                TChatType.ctSystem, receivedTimeTicks);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveChangeRoom(preRoomName, newRoomName);
            }
        }

        /// <summary>
        /// Field 2 is the player's name and field 3 is the new balance. Only the balance matching
        /// the room's moneyType is replaced, and the matching won amount is reset to 0. An unknown
        /// name is ignored.
        /// </summary>
        protected void didReceivePlayerMoney(List<string> strList, long receivedTimeTicks)
        {
            TGameRoomCharacter character = m_CommDataBase.getPlayerInfoByName(strList[2]);
            if (character != null)
            {
                if (m_CommDataBase.moneyType == TMoneyType.mtCoins)
                {
                    character.m_Coins = Int64.Parse(strList[3]);
                    character.m_WonCoins = 0;
                }
                else if (m_CommDataBase.moneyType == TMoneyType.mtChip)
                {
                    character.m_Chip = Int64.Parse(strList[3]);
                    character.m_WonChip = 0;
                }
                if (m_DelegateBase != null)
                {
                    int seatIdx = m_CommDataBase.getSeatIdx(character.m_Name);
                    // getSeatIdx returns -1 when the player holds no seat, and viewers are never
                    // reported, so only seated players reach updateUserBaseInfo.
                    if (seatIdx != -1 && !m_CommDataBase.getIsViewer(seatIdx))
                    {
                        m_DelegateBase.updateUserBaseInfo(seatIdx, (TGameRoomCharacter)character.deepCopy());
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as didReceiveChangeRoom, but the room and seat come from the caller and
        /// the message goes through the overridable brodcastChangeRoomMsg. The delegate is told
        /// only when the room name actually differs, ignoring case.
        /// </summary>
        private void changePlayerRoomInfo(string roomName, int seatIdx, long receivedTimeTicks)
        {
            m_CommDataBase.clearOtherPlayersInRoom();
            m_CommDataBase.restartGame();
            string preRoomName = m_CommDataBase.m_RoomName;
            string newRoomName = roomName;
            m_CommDataBase.m_RoomName = newRoomName;
            int preSeatIdx = m_CommDataBase.m_SeatIdx;
            int newSeatIdx = seatIdx;
            m_CommDataBase.m_SeatIdx = newSeatIdx;
            m_CommDataBase.playerChangeSeatIdx(preSeatIdx, newSeatIdx);
            brodcastChangeRoomMsg(string.Format(GameMsgBase.csChangeRoomDesc, preRoomName, newRoomName), receivedTimeTicks);
            if (m_DelegateBase != null && !SysImport.strIsEqualIgnoreCase(preRoomName, newRoomName))
            {
                m_DelegateBase.didReceiveChangeRoom(preRoomName, newRoomName);
            }
        }

        /// <summary>
        /// Default delivery of the room-change text is a system chat line; subclasses can override
        /// it to route the text differently.
        /// </summary>
        protected virtual void brodcastChangeRoomMsg(string content, long receivedTimeTicks)
        {
            processChat(string.Empty, string.Empty,
                content,
                TChatType.ctSystem, receivedTimeTicks);
        }

        /// <summary>
        /// Handles "&lt;sg_Qiju_Join&gt;": field 1 is the room name, field 2 the player name, field
        /// 3 the seat and field 4 the ready flag. If the joiner is self in a different room, self
        /// is moved there first, then the join is recorded for every joiner, including self.
        /// </summary>
        protected virtual void didReceivePlayerJoinedRoom(List<string> strList, long receivedTimeTicks)
        {
            string roomName = strList[1];
            string name = strList[2];
            int seatIdx = Int32.Parse(strList[3]);
            // selfInfo is dereferenced unconditionally, so the data must already hold a player at
            // the client's own seat.
            TGameRoomCharacter selfInfo = m_CommDataBase.getPlayerInfoBySeatIdx(m_CommDataBase.m_SeatIdx);
            if (!SysImport.strIsEqualIgnoreCase(roomName, m_CommDataBase.m_RoomName)
                && SysImport.strIsEqualIgnoreCase(name, selfInfo.m_Name))
            {
                changePlayerRoomInfo(roomName, seatIdx, receivedTimeTicks);
            }
            // The name lookup just below depends on this call having placed the player; if it did
            // not, character is null and the ready update throws.
            m_CommDataBase.playerJoined(seatIdx, name);
            TGameRoomCharacter character = m_CommDataBase.getPlayerInfoByName(name);
            character.m_Ready = SysImport.strToBool(strList[4]);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceivePlayerJoined(
                    seatIdx,
                    (TGameRoomCharacter)character.deepCopy()
                    );
                // A newly joined player is always shown in the dtNormal state.
                m_DelegateBase.updatePlayerState(seatIdx, TUserState.dtNormal);
            }
        }

        /// <summary>
        /// Field 2 is the seat that left. The client's own seat is kept in the data, while other
        /// seats are cleared. The delegate's second argument tells it whether the exit was the
        /// client's own.
        /// </summary>
        protected void didReceivePlayerExitRoom(List<string> strList, long receivedTimeTicks)
        {
            int seatIdx = Int32.Parse(strList[2]);
            if (seatIdx != m_CommDataBase.m_SeatIdx)
            {
                m_CommDataBase.playerExit(seatIdx);
            }
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceivePlayerExitRoom(seatIdx, seatIdx == m_CommDataBase.m_SeatIdx);
            }
        }

        /// <summary>
        /// Fields 2 to 5 are sender, recipient, content and a numeric chat type converted by
        /// GameBaseFuncs.intToChatType.
        /// </summary>
        protected void didReceivePlayerChat(List<string> strList, long receivedTimeTicks)
        {
            processChat(strList[2], strList[3], strList[4], GameBaseFuncs.intToChatType(Int32.Parse(strList[5])),
                receivedTimeTicks);
        }

        /// <summary>
        /// Field 2 says whether the room is waiting for players and field 3 is the wait in
        /// milliseconds. The time the message spent queued since receivedTimeTicks is subtracted,
        /// clamped at 0. For example, 5000 ms sent and 1200 ms queued gives 3800. Nothing is
        /// computed when there is no delegate.
        /// </summary>
        protected void didReceiveWaitingToStartGame(List<string> strList, long receivedTimeTicks)
        {
            if (m_DelegateBase != null)
            {
                bool isWaittingForPlayer = SysImport.strToBool(strList[2]);
                int span = Int32.Parse(strList[3]) - (int)SysImport.ticksRoundToMilliseconds((DateTime.Now.Ticks - receivedTimeTicks));
                if (span < 0)
                {
                    span = 0;
                }
                m_DelegateBase.didReceiveWaitingToStartGame(isWaittingForPlayer, span);
            }
        }

        /// <summary>
        /// Handles "&lt;sg_Qiju_Start&gt;": field 2 is a seat that became ready. Its countdown is
        /// cleared by sending a span of 0 with the flag false.
        /// </summary>
        protected void didReceivePlayerReady(List<string> strList, long receivedTimeTicks)
        {
            int seatIdx = Int32.Parse(strList[2]);
            TGameRoomCharacter chr = m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx);
            if (chr != null)
            {
                chr.m_Ready = true;
            }
            if (m_DelegateBase != null)
            {
                // Reports false when the seat is empty, since no character was marked.
                m_DelegateBase.didReceivePlayerReady(seatIdx, chr != null && chr.m_Ready);
                m_DelegateBase.updateCountdownInfo(seatIdx, 0, false);
            }
        }

        /// <summary>
        /// Parsing is done by CommBase.parseGuideMessage; the result is passed on unchanged.
        /// </summary>
        protected void didReceiveGuideMessage(List<string> strList, long receivedTimeTicks)
        {
            TGuideMessage guideMessage = CommBase.parseGuideMessage(strList);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGuideMessage(guideMessage);
            }
        }

        /// <summary>
        /// Field 2 is the source seat and field 3 the destination. The client's own seat index is
        /// updated first when it is the one moving, then the player is moved in the data. A full
        /// user-list refresh follows because more than one seat changes.
        /// </summary>
        protected void didReceivePlayerChangeSeat(List<string> strList, long receivedTimeTicks)
        {
            int srcSeat = Int32.Parse(strList[2]);
            int destSeat = Int32.Parse(strList[3]);
            if (srcSeat == m_CommDataBase.m_SeatIdx)
            {
                m_CommDataBase.m_SeatIdx = destSeat;
            }
            m_CommDataBase.playerChangeSeatIdx(srcSeat, destSeat);
            processUpdateAllUserInfos();
        }

        /// <summary>
        /// Field 2 is the player name, fields 3 and 4 are the current and upgrade experience, and
        /// field 5 is the grade. All fields are parsed before the lookup, so a malformed message
        /// throws even for an unknown player. No notification is sent here.
        /// </summary>
        protected virtual void didReceivePlayerUpgrade(List<string> strList, long receivedTimeTicks)
        {
            TGrade grade;
            grade.curExp = UInt64.Parse(strList[3]);
            grade.upgradeExp = UInt64.Parse(strList[4]);
            grade.grade = Int32.Parse(strList[5]);
            TGameRoomCharacter character = m_CommDataBase.getPlayerInfoByName(strList[2]);
            if (character != null)
            {
                character.m_UpgradeInfo = grade;
            }
        }

        protected void didReceiveGameHistory(List<string> strList, long receivedTimeTicks)
        {
            // Field 1 equal to "Start", ignoring case, enters history mode; any other value leaves
            // it. The delegate sees the stored result.
            m_CommDataBase.m_IsInGameHistroy = SysImport.strIsEqualIgnoreCase(strList[1], "Start");
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGameHistory(m_CommDataBase.m_IsInGameHistroy);
            }
        }

        /// <summary>
        /// Field 2 is the active seat index, passed straight to the delegate.
        /// </summary>
        protected void didReceiveActivePlayer(List<string> strList, long receivedTimeTicks)
        {
            if (m_DelegateBase != null)
            {
                m_DelegateBase.updateActivePlayer(Int32.Parse(strList[2]));
            }
        }
        /// <summary>
        /// Field 2 is the seat and field 3 a numeric TUserState. The client's own state is never
        /// changed by this message, because the player's name is compared with selfName, and empty
        /// seats are ignored.
        /// </summary>
        protected void didReceivePlayerRunaway(List<string> strList, long receivedTimeTicks)
        {
            int seatIdx = Int32.Parse(strList[2]);
            TUserState userState = (TUserState)Int32.Parse(strList[3]);
            TGameRoomCharacter player = m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx);
            if (player != null && !SysImport.strIsEqualIgnoreCase(player.m_Name, m_CommDataBase.selfName))
            {
                player.m_State = userState;
                if (m_DelegateBase != null)
                {
                    m_DelegateBase.updatePlayerState(seatIdx, userState);
                }
            }
        }
        /// <summary>
        /// Field 2 is the name and field 3 the seat. The player is re-added with playerJoined, and
        /// non-viewer seats are reported to the delegate with their info and the dtNormal state.
        /// </summary>
        protected void didReceivePlayerComeback(List<string> strList, long receivedTimeTicks)
        {
            string name = strList[2];
            int seatIdx = Int32.Parse(strList[3]);
            m_CommDataBase.playerJoined(seatIdx, name);
            if (m_DelegateBase != null && !m_CommDataBase.getIsViewer(seatIdx))
            {
                TGameRoomCharacter player = (TGameRoomCharacter)m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx).deepCopy();
                m_DelegateBase.updateUserBaseInfo(seatIdx, player);
                m_DelegateBase.updatePlayerState(seatIdx, TUserState.dtNormal);
            }
        }


        /// <summary>
        /// Fields 2 to 5 are the dealer seat and three time limits in milliseconds (bet, playing
        /// card, over time). Setting m_GameStarted makes didRefreshMyQueueInfo ignore later queue
        /// updates.
        /// </summary>
        protected virtual void didReceiveGameStarted(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.m_GameStarted = true;
            m_CommDataBase.m_MakerSeatIdx = Int32.Parse(strList[2]);
            m_CommDataBase.m_MsMaxBetTime = Int32.Parse(strList[3]);
            m_CommDataBase.m_MsMaxPlayingCardTime = Int32.Parse(strList[4]);
            m_CommDataBase.m_MsOverTime = Int32.Parse(strList[5]);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGameStarted();
            }
        }

        /// <summary>
        /// Fields from index 2 onward are won amounts for seats 0, 1, 2 and so on. For example,
        /// fields 2 and 3 holding 100 and -50 give seat 0 a won amount of 100 and seat 1 a won
        /// amount of -50. The number of seats comes from the message length, and empty seats are
        /// skipped.
        /// </summary>
        protected virtual void didReceiveWinMoneyInfos(List<string> strList, long receivedTimeTicks)
        {
            for (int i = 2; i < strList.Count; ++i)
            {
                TGameRoomCharacter character = m_CommDataBase.getPlayerInfoBySeatIdx(i - 2);
                if (character != null)
                {
                    // Only the counter for the room's current money type is written; any other
                    // type leaves the character unchanged.
                    switch (m_CommDataBase.moneyType)
                    {
                        case TMoneyType.mtCoins:
                            character.m_WonCoins = Int64.Parse(strList[i]);
                            break;
                        case TMoneyType.mtChip:
                            character.m_WonChip = Int64.Parse(strList[i]);
                            break;
                    }
                }
            }
        }
        

        protected void didReceiveGameBalance(List<string> strList, long receivedTimeTicks)
        {
            // This retain is paired with releaseSuperBlockCount in restart, so each balance should
            // be followed by a restart.
            retainSuperBlockCount();
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGameBalance();
            }
        }

        /// <summary>
        /// Field 2 is the number of seats, followed by one triple per seat: seat index, span in
        /// milliseconds and a flag. With a count of 2 the triples sit at fields 3 to 5 and 6 to 8.
        /// Seats outside 0 to minPlayerCount - 1 are skipped but their fields are still stepped
        /// over.
        /// </summary>
        protected virtual void didReceiveCountdown(List<string> strList, long receivedTimeTicks)
        {
            int seatCount = Int32.Parse(strList[2]);
            // Time the message spent queued, in milliseconds, computed once and applied to every
            // reported seat.
            int remainMiliscond = (int)SysImport.ticksRoundToMilliseconds((DateTime.Now.Ticks - receivedTimeTicks));
            for (int i = 0; i < seatCount; ++i)
            {
                int idx = i * 3;
                int seatIdx = Int32.Parse(strList[3 + idx]);
                if (seatIdx >= 0 && seatIdx < TOnlineGameInfos.instance().minPlayerCount)
                {
                    int span = Int32.Parse(strList[4 + idx]);
                    bool origIsNew = SysImport.strToBool(strList[5 + idx]);
                    TGameRoomCharacter chr = m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx);
                    if (chr != null)
                    {
                        // With the flag set, the span is spent from the seat's stored time bank,
                        // floored at 0. For example, a remaining 8000 with a span of 3000 leaves
                        // 5000. No delegate update follows for this case.
                        if (origIsNew)
                        {
                            chr.m_RemainOperationTime -= span;
                            if (chr.m_RemainOperationTime < 0)
                            {
                                chr.m_RemainOperationTime = 0;
                            }
                        }
                        else
                        {
                            // With the flag clear, the remaining time bank, capped at
                            // msTimeBankSpan, is added to a positive span. For example, a span of
                            // 10000 with 30000 remaining and a cap of 20000 gives 30000. A span of
                            // 0 is left unchanged.
                            if (span > 0)
                            {
                                int bankSpan = TOnlineGameInfos.instance().msTimeBankSpan;
                                int remain = chr.m_RemainOperationTime;
                                if (remain > bankSpan)
                                {
                                    remain = bankSpan;
                                }
                                span += remain;
                            }
                        }
                    }
                    // Only flag-clear entries reach the delegate, so its last argument is always
                    // false here. The queue delay is subtracted and the result floored at 0, so
                    // 30000 with 500 ms queued is reported as 29500.
                    if (m_DelegateBase != null && !origIsNew)
                    {
                        span -= remainMiliscond;
                        if (span < 0) 
                        {
                            span = 0;
                        }
                        m_DelegateBase.updateCountdownInfo(seatIdx, span, origIsNew);
                    }
                }
            }
        }

        /// <summary>
        /// Field 2 is the seat and field 3 whether the server has taken over for it. The flag is
        /// stored on the player and forwarded; empty seats are ignored.
        /// </summary>
        protected void didReceiveDelegate(List<string> strList, long receivedTimeTicks)
        {
            int seatIdx = Int32.Parse(strList[2]);
            bool isInDelegate = SysImport.strToBool(strList[3]);
            TGameRoomCharacter player = m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx);
            if (player != null)
            {
                player.m_IsInSvrDelegate = isInDelegate;
                if (m_DelegateBase != null)
                {
                    m_DelegateBase.didReceiveServerDelegate(seatIdx, isInDelegate);
                }
            }
        }

        /// <summary>
        /// Acts only when there are at least four fields and field 1 equals the client's own name,
        /// ignoring case, and a delegate is set. Field 2 is read with Int64.TryParse, which leaves
        /// 0 when the text is not a number, and field 3 is the message text.
        /// </summary>
        protected void didReceiveBindingReturnGoldInfo(List<string> strList, long receivedTimeTicks)
        {
            bool isSelfWon = strList.Count >= 4 && SysImport.strIsEqualIgnoreCase(strList[1], m_CommDataBase.selfName);
            if (isSelfWon && m_DelegateBase != null)
            {
                TBindingReturnGoldInfo info = new TBindingReturnGoldInfo();
                info.Clear();
                Int64.TryParse(strList[2], out info.currentReturnGold);
                info.message = strList[3];
                m_DelegateBase.didReceiveBindingReturnGoldInfo(info);
            }
        }

        protected void didReceiveApplyDelay(List<string> strList, long receivedTimeTicks)
        {
        }

        /// <summary>
        /// updatePlayerBaseInfo returns a position in m_UserList, which is used to fetch and copy
        /// the stored character. The copy goes to the delegate only when that player holds a
        /// non-viewer seat.
        /// </summary>
        protected void updatePlayerInfo(TCharacterBase baseChr)
        {
            int playerIdx = m_CommDataBase.updatePlayerBaseInfo(baseChr);
            if (m_DelegateBase != null)
            {
                TGameRoomCharacter chr = (TGameRoomCharacter)(m_CommDataBase.m_UserList[playerIdx].deepCopy());
                int seatIdx = m_CommDataBase.getSeatIdx(chr.m_Name);
                if (seatIdx != -1 && !m_CommDataBase.getIsViewer(seatIdx))
                {
                    m_DelegateBase.updateUserBaseInfo(seatIdx, chr);
                }
            }
        }

        /// <summary>
        /// analyzePlayerBaseInfo fills a fresh TCharacterBase from the fields, and updatePlayerInfo
        /// merges it into the room data and notifies the delegate.
        /// </summary>
        protected virtual void didReceiveRefreshUserBaseInfo(List<string> strList, long receivedTimeTicks)
        {
            TCharacterBase baseChr = new TCharacterBase();
            analyzePlayerBaseInfo(ref baseChr, strList);
            updatePlayerInfo(baseChr);
        }

        /// <summary>
        /// Applies the expired item to the client's avatar in the entrance data and in the room
        /// data, keyed by the item's category, then passes the parsed message to the delegate.
        /// </summary>
        protected void didReceiveDressExpired(List<string> strList, long receivedTimeTicks)
        {
            TDressExpiredMessage msg = CommBase.parseDressExpiredMessage(strList);
            TAvatarType avatarType = m_CommDataBase.m_EntranceCommDataBase.m_Character.m_Avatar;
            avatarType.setAvatarItemByCategory(msg.avatarItem.type, msg.avatarItem);
            m_CommDataBase.self.m_Avatar.setAvatarItemByCategory(msg.avatarItem.type, msg.avatarItem);
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveDressExpired(msg);
            }
        }

        /// <summary>
        /// The avatar update arrives as a start message, any number of item messages and an end
        /// message, each with the player name in field 1. Start notifies with the final flag false
        /// and end with it true. Between them, items are written into the stored avatar.
        /// </summary>
        protected void didReceiveAvatarStart(List<string> strList, long receivedTimeTicks)
        {
            string name = strList[1];
            TGameRoomCharacter character = m_CommDataBase.getPlayerInfoByName(name);
            if (character != null)
            {
                int seatIdx = m_CommDataBase.getSeatIdx(character.m_Name);
                if (m_DelegateBase != null && !m_CommDataBase.getIsViewer(seatIdx))
                {
                    m_DelegateBase.updateAvatarInfos(seatIdx, (TGameRoomCharacter)character.deepCopy(), false);
                }
            }
        }

        protected void didReceiveAvatarItem(List<string> strList, long receivedTimeTicks)
        {
            string name = strList[1];
            TCharacterBase character = m_CommDataBase.getPlayerInfoByName(name);
            if (character != null)
            {
                // Passing the stored avatar by ref lets analyzeAvatarInfo write each item into the
                // character held in the room data.
                analyzeAvatarInfo(ref character.m_Avatar, strList);
            }
        }

        protected void didReceiveAvatarEnd(List<string> strList, long receivedTimeTicks)
        {
            string name = strList[1];
            TGameRoomCharacter character = m_CommDataBase.getPlayerInfoByName(name);
            if (character != null)
            {
                int seatIdx = m_CommDataBase.getSeatIdx(character.m_Name);
                if (m_DelegateBase != null && !m_CommDataBase.getIsViewer(seatIdx))
                {
                    m_DelegateBase.updateAvatarInfos(seatIdx, (TGameRoomCharacter)character.deepCopy(), true);
                }
            }
        }

        /// <summary>
        /// The error fields are turned into one string by GameBaseFuncs.strListToString and passed
        /// to processErr, so they reach the delegate's didReceiveRoomError.
        /// </summary>
        protected void didReceiveErrorFromServer(List<string> strList, long receivedTimeTicks)
        {
            processErr(GameBaseFuncs.strListToString(strList, 1, string.Empty));
        }

        /// <summary>
        /// Field 1 is the total operation time in milliseconds.
        /// </summary>
        protected void didReceiveTotalOperationTime(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.m_Ms_TotalOperationTime = Int32.Parse(strList[1]);
        }

        /// <summary>
        /// Field 1 is the seat, field 2 its remaining time bank in milliseconds and field 3 a flag
        /// passed to the delegate. The queued time is subtracted and the result floored at 0. This
        /// stored value is what didReceiveCountdown later spends or adds.
        /// </summary>
        protected void didReceiveRemainOperationTime(List<string> strList, long receivedTimeTicks)
        {
            int seatIdx = Int32.Parse(strList[1]);
            if (seatIdx >= 0 && seatIdx < TOnlineGameInfos.instance().minPlayerCount)
            {
                TGameRoomCharacter chr = m_CommDataBase.getPlayerInfoBySeatIdx(seatIdx);
                if (chr != null)
                {
                    chr.m_RemainOperationTime = (Int32.Parse(strList[2])
                        - (int)SysImport.ticksRoundToMilliseconds((DateTime.Now.Ticks - receivedTimeTicks)));
                    if (chr.m_RemainOperationTime < 0)
                    {
                        chr.m_RemainOperationTime = 0;
                    }
                    if (m_DelegateBase != null)
                    {
                        m_DelegateBase.updateRemainOperationTimeInfo(seatIdx, chr.m_RemainOperationTime, 
                            SysImport.strToBool(strList[3]));
                    }
                }
            }
        }

        /// <summary>
        /// Field 1 says whether the client is queued; updates are ignored once m_GameStarted is
        /// set.
        /// </summary>
        protected void didRefreshMyQueueInfo(List<string> strList, long receivedTimeTicks)
        {
            if(m_CommDataBase.m_GameStarted)
            {
                return;
            }
            if (m_DelegateBase != null)
            {
                m_DelegateBase.updateSelfIsQueueing(SysImport.strToBool(strList[1]));
            }
        }

        /// <summary>
        /// Field 1 is stored as the integer tax in the server info.
        /// </summary>
        protected void didReceiveGameTax(List<string> strList, long receivedTimeTicks)
        {
            m_CommDataBase.serverInfo.m_Tax = Int32.Parse(strList[1]);
        }

        /// <summary>
        /// Lets every current listener register first, then binds each room tag to its handler.
        /// Chat, the "&lt;s_Delay&gt;" tag and server takeover use ch1 and the rest use chDefault.
        /// Listeners added after this runs are not registered by it.
        /// </summary>
        protected override void registerMsgProcs()
        {
            if (m_Dispatcher != null)
            {
                const DispatchMessage.TChannel ch1 = DispatchMessage.TChannel.ch1;
                foreach(IRoomComListener listener in m_Listeners)
                {
                    listener.registerMsgProcs(m_Dispatcher);
                }

                m_Dispatcher.registerMsgProc("<sh_Guide_Msg>", new DispatchMessage.TMessageProc(didReceiveGuideMessage), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_Overdue_Msg>", new DispatchMessage.TMessageProc(didReceiveDressExpired), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_Start>", new DispatchMessage.TMessageProc(didReceiveAvatarStart), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_Item>", new DispatchMessage.TMessageProc(didReceiveAvatarItem), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Avatar_End>", new DispatchMessage.TMessageProc(didReceiveAvatarEnd), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_UI>", new DispatchMessage.TMessageProc(didReceiveRefreshUserBaseInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<s_Delay>", new DispatchMessage.TMessageProc(didReceiveApplyDelay), ch1);
                m_Dispatcher.registerMsgProc("<sg_TimeBank_Total>", new DispatchMessage.TMessageProc(didReceiveTotalOperationTime), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_TimeBank_Cur>", new DispatchMessage.TMessageProc(didReceiveRemainOperationTime), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<s_Error>", new DispatchMessage.TMessageProc(didReceiveErrorFromServer), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_QiJu_ID>", new DispatchMessage.TMessageProc(didReceiveGameID), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Swap_Room>", new DispatchMessage.TMessageProc(didReceiveChangeRoom), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Player_Money>", new DispatchMessage.TMessageProc(didReceivePlayerMoney), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Qiju_Join>", new DispatchMessage.TMessageProc(didReceivePlayerJoinedRoom), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Qiju_PlayerOut>", new DispatchMessage.TMessageProc(didReceivePlayerExitRoom), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Chat>", new DispatchMessage.TMessageProc(didReceivePlayerChat), ch1);
                m_Dispatcher.registerMsgProc("<sg_Qiju_WaitStart>", new DispatchMessage.TMessageProc(didReceiveWaitingToStartGame), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Qiju_Start>", new DispatchMessage.TMessageProc(didReceivePlayerReady), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Exch_Seat>", new DispatchMessage.TMessageProc(didReceivePlayerChangeSeat), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_GradeChange>", new DispatchMessage.TMessageProc(didReceivePlayerUpgrade), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Pai_Pu>", new DispatchMessage.TMessageProc(didReceiveGameHistory), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Hit_ActivePlayer>", new DispatchMessage.TMessageProc(didReceiveActivePlayer), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Runaway>", new DispatchMessage.TMessageProc(didReceivePlayerRunaway), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Return>", new DispatchMessage.TMessageProc(didReceivePlayerComeback), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Begin_Play>", new DispatchMessage.TMessageProc(didReceiveGameStarted), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Win_MoneyChange>", new DispatchMessage.TMessageProc(didReceiveWinMoneyInfos), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Win_Balance>", new DispatchMessage.TMessageProc(didReceiveGameBalance), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_CountDown>", new DispatchMessage.TMessageProc(didReceiveCountdown), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sg_Svr_Replace>", new DispatchMessage.TMessageProc(didReceiveDelegate), ch1);
                m_Dispatcher.registerMsgProc("<sg_Chest_Info>", new DispatchMessage.TMessageProc(didReceiveBindingReturnGoldInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_Queue_Self>", new DispatchMessage.TMessageProc(didRefreshMyQueueInfo), DispatchMessage.TChannel.chDefault);
                m_Dispatcher.registerMsgProc("<sh_PaiJu_SvMoney>", new DispatchMessage.TMessageProc(didReceiveGameTax), DispatchMessage.TChannel.chDefault);
            }
        }
        /// <summary>
        /// Links the room data to the hall data before storing it and hands the same reference,
        /// which may be null, to every current listener. It also schedules the keep-alive send
        /// under "&lt;ch_Living&gt;" using msActivityConnectionTime when a timer exists.
        /// </summary>
        public void initCommData(RoomCommDataBase data, HallCommDataBase refHallData)
        {
            if (data != null)
            {
                data.initWithHallDataBase(refHallData);
            }
            m_CommDataBase = data;
            foreach(IRoomComListener listener in m_Listeners)
            {
                listener.setCommData(data);
            }

            if (m_Timer != null)
            {
                m_Timer.registerMsg("<ch_Living>",
                    new TNetTimer.TTimeOutProc(testConnectionAlive),
                    TOnlineGameInfos.instance().msActivityConnectionTime);
            }
        }

        /// <summary>
        /// Setting mustRemove to false keeps the timer entry, so the test message is sent again
        /// each time the timer fires.
        /// </summary>
        protected void testConnectionAlive(string msgId, out bool mustRemove)
        {
            mustRemove = false;
            List<string> strLst = HallClientMsgFormat.formatTestConnectionAlive();
            sendData(strLst);
        }

        /// <summary>
        /// Reports the standard timeout text through processErr.
        /// </summary>
        protected void didReceiveTimeOut(string msgId)
        {
            processErr(GameMsgBase.csTimeOut);
        }

        /// <summary>
        /// A warning state sends a delay probe to the server; any other state marks the connection
        /// as delayed on the delegate.
        /// </summary>
        protected void didReceiveTestDelayState(TestNetDelay.TDelayState ds)
        {
            if (ds == TestNetDelay.TDelayState.dsWarning)
            {
                List<string> strList = HallClientMsgFormat.formatTestDelay();
                sendData(strList);
            }
            else if (m_DelegateBase != null)
            {
                m_DelegateBase.updateNetDelayState(true);
            }
        }

        /// <summary>
        /// In network mode, nothing runs unless both a dispatcher and a client exist. The timer and
        /// delay tester are advanced first, then messages are dispatched. A successful dispatch
        /// resets the delay tester and clears the delayed state on the delegate. Outside network
        /// mode, messages are still dispatched with the flag false and the result is ignored.
        /// </summary>
        public override void update(long msElapsed)
        {
            if (m_IsNeedNet)
            {
                if (m_Dispatcher != null && m_Client != null)
                {
                    if (m_Timer != null)
                    {
                        m_Timer.update(msElapsed);
                    }
                    if (m_TestNetDelay != null)
                    {
                        m_TestNetDelay.update(msElapsed);
                    }
                    List<string> strLst;
                    if (m_Dispatcher.dispatchMessage(true, out strLst))
                    {
                        if (m_TestNetDelay != null)
                        {
                            m_TestNetDelay.reset();
                        }
                        if (m_DelegateBase != null)
                        {
                            m_DelegateBase.updateNetDelayState(false);
                        }
                    }
                }
            }
            else
            {
                List<string> strLst;
                if (m_Dispatcher != null && m_Dispatcher.dispatchMessage(false, out strLst))
                {

                }
            }
        }

        public void setDelegateBase(IRoomCommBaseDelegate delegateBase)
        {
            m_DelegateBase = delegateBase;
        }

        /// <summary>
        /// Returns null when no room data has been set.
        /// </summary>
        public RoomCommDataBase cloneDataBase()
        {
            return m_CommDataBase != null ? m_CommDataBase.deepCopy() : null;
        }

        /// <summary>
        /// -1 when no room data has been set.
        /// </summary>
        public int selfSeatIdx { get { return m_CommDataBase != null ? m_CommDataBase.m_SeatIdx : -1; } }

        public TGameRoomCharacter cloneSelfInfo()
        {
            return m_CommDataBase != null ? (TGameRoomCharacter)(m_CommDataBase.self.deepCopy()) : null;
        }

        /// <summary>
        /// Returns the live data object, so changes made through it are seen by every handler.
        /// </summary>
        public RoomCommDataBase refDataBase{get{return m_CommDataBase;}}

        /// <summary>
        /// Any state other than nsNone or nsConnected is reported as an error, and the delay tester
        /// is armed with the warning and over-time limits and didReceiveTestDelayState as its
        /// callback.
        /// </summary>
        public override void didReceiveNetState(TNetStateInfo netStateInfo)
        {
            if (netStateInfo.state != TNetState.nsNone && netStateInfo.state != TNetState.nsConnected)
            {
                processErr(netStateInfo.info);
                m_TestNetDelay.setDelayInfos(TOnlineGameInfos.instance().msMaxWarningTime,
                    TOnlineGameInfos.instance().msMaxOverTime,
                    new TestNetDelay.TDelayProc(didReceiveTestDelayState));
            }
        }

        /// <summary>
        /// Sends nothing unless both the client and the room data exist; the current room name is
        /// attached to the request.
        /// </summary>
        public void requireChat(string destUser, string chatContent)
        {
            if (m_Client != null && m_CommDataBase != null)
            {
                List<string> strList = RoomClientMsgFormat.formatRequireChat(m_CommDataBase.m_RoomName,
                    destUser, chatContent);
                sendData(strList);
            }

        }

        /// <summary>
        /// Handlers subtract timeTicks from DateTime.Now.Ticks to measure queue delay, so the value
        /// should be DateTime.Now.Ticks taken when the data arrived.
        /// </summary>
        public void pushDataList(List<string> dataLst, long timeTicks)
        {
            if (m_Dispatcher != null)
            {
                m_Dispatcher.pushMessage(dataLst, timeTicks);
            }
        }

        /// <summary>
        /// Restarts the room data, pushes the refreshed player list and releases the count retained
        /// in didReceiveGameBalance. The room data must be set.
        /// </summary>
        public void restart()
        {
            m_CommDataBase.restartGame();
            processUpdateAllUserInfos();
            releaseSuperBlockCount();
        }

        /// <summary>
        /// Only the client is checked, so the room data must already be set. Returns true once the
        /// request is sent and false when there is no client.
        /// </summary>
        public bool requestToStart()
        {
            if (m_Client != null)
            {
                List<string> strList = RoomClientMsgFormat.formatRequestToStart(m_CommDataBase.m_RoomName,
                    m_CommDataBase.m_SeatIdx);
                sendData(strList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The flag chooses between joining and leaving the queue; nothing is sent without a
        /// client.
        /// </summary>
        public void requireQueueJoinRoom(bool isQuque)
        {
            if (m_Client != null)
            {
                List<string> strList = HallClientMsgFormat.formatRequireQueueJoinRoom(isQuque);
                sendData(strList);
            }
        }

        /// <summary>
        /// Sends the request only while the room data reports isInDelegate, passing false for the
        /// client's own room and seat. Returns whether it was sent.
        /// </summary>
        public bool cancelDelegate()
        {
            //取消委托
            if (m_Client != null && m_CommDataBase != null && m_CommDataBase.isInDelegate)
            {
                List<string> strList = RoomClientMsgFormat.formatRequireDelegate(m_CommDataBase.m_RoomName,
                    m_CommDataBase.m_SeatIdx, false);
                sendData(strList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for null or an already added listener. A listener added after initCommData
        /// or registerMsgProcs does not get those calls retroactively.
        /// </summary>
        public bool addListener(IRoomComListener listener)
        {
            if (listener != null && m_Listeners.IndexOf(listener) < 0)
            {
                m_Listeners.Add(listener);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the room name and the client's own name; as with requestToStart, only the client
        /// is checked, so the room data must be set.
        /// </summary>
        public bool requireExitRoom()
        {
            if (m_Client != null)
            {
                List<string> strList = RoomClientMsgFormat.formatRequireExitRoom(m_CommDataBase.m_RoomName, m_CommDataBase.selfName);
                sendData(strList);
                return true;
            }
            return false;
        }
	}
}
