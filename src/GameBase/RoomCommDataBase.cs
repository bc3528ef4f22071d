/*
 * Holds the client-side state of one game room: timing limits, game id, the m_MakerSeatIdx seat,
 * the room's users and chat, and a map from seat index to position in the user list.
 * initWithHallDataBase seeds it from the hall data when a room is entered. After that, the join,
 * exit and seat-change methods edit only the seat map, while updatePlayerBaseInfo adds or
 * refreshes users by name. Seat lookups build blank placeholder characters for empty seats.
 * restartGame folds each user's round results back into their totals between games.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
    public class RoomCommDataBase
    {
        /// <summary>
        /// Set by the room controller's init before any delegate is attached.
        /// </summary>
        public bool m_IsSingleGame = false;
        public bool m_IsInGameHistroy = false;

        // Spend Times Info
        public int m_MsMaxBetTime = 0;
        public int m_MsMaxPlayingCardTime = 0;
        public int m_MsOverTime = 0;
        // CommInfos
        public bool m_GameStarted = false;
        public string m_GameID = string.Empty;
        /// <summary>
        /// -1 means no seat; restartGame puts it back to -1.
        /// </summary>
        public int m_MakerSeatIdx = -1;
        public int m_Ms_TotalOperationTime = 0;
        public int m_Ms_RemainOperationTime = 0;
   
        /// <summary>
        /// Maps a seat index to an index in m_UserList. This class never removes users from the
        /// list, so stored indexes stay valid after a player leaves.
        /// </summary>
        protected Dictionary<int, int> m_JoinedPlayerIdxsDic = new Dictionary<int, int>();

        public EntranceCommDataBase m_EntranceCommDataBase = new EntranceCommDataBase();
        // Userlist
        public TCharacterList m_UserList = new TCharacterList();
        public TChatInfoList m_ChatList = new TChatInfoList();

        // BaseInfo
        public int m_SeatIdx = -1;
        public string m_RoomName = string.Empty;

        public RoomCommDataBase()
        {
        }

        private TCharacterList createUsers(TCharacterList lst)
        {
            TCharacterList resLst = new TCharacterList();
            if (lst != null)
            {
                for (int i = 0; i < lst.count; i++)
                {
                    resLst.add(createUserWithBaseInfo(lst[i]));
                }
            }
            return resLst;
        }

        protected virtual TGameRoomCharacter createUserWithBaseInfo(TCharacterBase baseUser)
        {
            TGameRoomCharacter player = new TGameRoomCharacter();
            player.reset();
            if (baseUser != null)
            {
                player.assign(baseUser);
            }
            return player;
        }

        public void initWithHallDataBase(HallCommDataBase refCommDataBase)
        {
            // The entrance data must be filled before anything below, because selfName reads its
            // character.
            m_EntranceCommDataBase.clear();
            if (refCommDataBase.m_EntranceCommDataBase != null)
            {
                m_EntranceCommDataBase.assign(refCommDataBase.m_EntranceCommDataBase);
            }

            // Builds fresh room characters from the hall's users, so later edits here do not touch
            // the hall's list objects.
            m_UserList = createUsers(refCommDataBase.m_UserList);
            m_ChatList.m_InfoList = refCommDataBase.m_ChatList.deepCopyInfos;

            // Join Info
            m_SeatIdx = refCommDataBase.m_JoinedRoom.seatIdx;
            m_RoomName = refCommDataBase.m_JoinedRoom.roomName;
            m_GameStarted = refCommDataBase.m_JoinedRoom.gameStarted;
            m_Ms_TotalOperationTime = refCommDataBase.m_Ms_TotalOperationTime;
            m_Ms_RemainOperationTime = refCommDataBase.m_Ms_RemainOperationTime;

            // Runs only after m_SeatIdx and the entrance data are set. It places the local player
            // in the user list and maps its seat.
            playerJoined(m_SeatIdx, selfName);
            TGameRoomCharacter self = getPlayerInfoBySeatIdx(m_SeatIdx);
            if (self != null)
            {
                self.m_RemainOperationTime = refCommDataBase.m_Ms_RemainOperationTime;
                // A seated player who joins a game already under way is treated as ready; a viewer
                // is not.
                if (m_GameStarted && !isViewer)
                {
                    self.m_Ready = true;
                }
            }
        }

        public virtual RoomCommDataBase deepCopy()
        {
            return this;
        }

        public virtual void restartGame()
        {
            // Host
            m_GameID = string.Empty;
            m_GameStarted = false;
            m_MakerSeatIdx = -1;
            m_IsInGameHistroy = false;

            // Folds each user's won chips and coins into their totals and clears the per-round
            // flags. The cast assumes every list entry is a TGameRoomCharacter.
            for (int i = 0; i < m_UserList.count; i++)
            {
                ((TGameRoomCharacter)m_UserList[i]).correctInfo();
            }

            if (m_EntranceCommDataBase != null)
            {
                // Must run after the loop, so the entrance character gets self's chip total with
                // this round's winnings already added.
                m_EntranceCommDataBase.m_Character.m_Chip = this.self.m_Chip;
            }
        }

        // Controller
        public TGameRoomCharacter getPlayerInfoByName(string userName)
        {
            return (TGameRoomCharacter)m_UserList.findByName(userName);
        }

        public TGameRoomCharacter getPlayerInfoBySeatIdx(int seatIdx)
        {
            if (m_JoinedPlayerIdxsDic.ContainsKey(seatIdx))
            {
                return getPlayerInfoByIdx(m_JoinedPlayerIdxsDic[seatIdx]);
            }
            else
            {
                // The seat is unmapped, so a blank character is made. For seat indexes below
                // minPlayerCount it is appended and mapped, so later calls return the same object.
                // Viewer seats get a new unregistered one on every call.
                TGameRoomCharacter player = createUserWithBaseInfo(null);
                if (seatIdx < TOnlineGameInfos.instance().minPlayerCount)
                {
                    int idx = m_UserList.forceAdd(player);
                    m_JoinedPlayerIdxsDic[seatIdx] = idx;
                }
                return player;
            }
        }

        public TGameRoomCharacter getPlayerInfoByIdx(int idx)
        {
            // Out-of-range indexes give null, not an exception.
            if (idx >= 0 && idx < m_UserList.count)
            {
                return (TGameRoomCharacter)m_UserList[idx];
            }
            return null;
        }

        public int getSeatIdx(string userName)
        {
            // Reverse lookup: scans the seat map for the user's list index and returns the first
            // seat that matches, or -1 if none does.
            int idx = m_UserList.indexOf(userName);
            foreach (KeyValuePair<int, int> sv in m_JoinedPlayerIdxsDic)
            {
                if (sv.Value == idx)
                {
                    return sv.Key;
                }
            }
            return -1;
        }

        public bool playerJoined(int seatIdx, string userName)
        {
            // Needs a non-negative seat and a non-empty name; otherwise it returns false and
            // changes nothing. An unknown name gets a blank character with that name appended. A
            // known one is reused, and its state is set back to normal.
            if (seatIdx >= 0 && userName != null && userName != string.Empty)
            {
                int idx = m_UserList.indexOf(userName);
                if (idx == -1)
                {
                    TGameRoomCharacter tp = createUserWithBaseInfo(null);
                    tp.m_Name = userName;
                    idx = m_UserList.add(tp);
                }
                ((TGameRoomCharacter)m_UserList[idx]).m_State = TUserState.dtNormal;

                m_JoinedPlayerIdxsDic[seatIdx] = idx;

                return true;
            }
            return false;
        }

        public bool playerExit(int seatIdx)
        {
            // Drops only the seat mapping; the character stays in m_UserList, so other seats'
            // indexes remain correct. Returns false when the seat was empty.
            return m_JoinedPlayerIdxsDic.Remove(seatIdx);
        }

        /// <summary>
        /// Changes the seat idx.
        /// </summary>
        /// <param name="oldSeatIdx">Old seat idx.</param>
        /// <param name="newSeatIdx">New seat idx.</param>
        public bool playerChangeSeatIdx(int oldSeatIdx, int newSeatIdx)
        {
            // oldSeatIdx must already be mapped, or the dictionary indexer throws
            // KeyNotFoundException. If the target seat is taken, the two entries swap: {0→2, 3→5}
            // with (0,3) gives {0→5, 3→2}. If it is free, the entry moves: (0,1) gives {1→2, 3→5}.
            if (oldSeatIdx >= 0 && newSeatIdx >= 0)
            {
                if (m_JoinedPlayerIdxsDic.ContainsKey(newSeatIdx))
                {
                    int oldValue = m_JoinedPlayerIdxsDic[oldSeatIdx];
                    int newValue = m_JoinedPlayerIdxsDic[newSeatIdx];
                    m_JoinedPlayerIdxsDic[oldSeatIdx] = newValue;
                    m_JoinedPlayerIdxsDic[newSeatIdx] = oldValue;
                }
                else
                {
                    int value = m_JoinedPlayerIdxsDic[oldSeatIdx];
                    m_JoinedPlayerIdxsDic.Remove(oldSeatIdx);
                    m_JoinedPlayerIdxsDic[newSeatIdx] = value;
                }
                return true;
            }
            return false;
        }

        public void clearOtherPlayersInRoom()
        {
            // Leaves only the local player mapped, at m_SeatIdx. The other players stay in
            // m_UserList but lose their seats.
            m_JoinedPlayerIdxsDic.Clear();
            int idx = m_UserList.indexOf(selfName);
            m_JoinedPlayerIdxsDic.Add(m_SeatIdx, idx);
        }

        public int updatePlayerBaseInfo(TCharacterBase chrBase)
        {
            TGameRoomCharacter roomChr = getPlayerInfoByName(chrBase.m_Name);
            if (roomChr != null)
            {
                // The incoming data's avatar is overwritten by the one already held for that name,
                // so this update keeps the room's avatar.
                chrBase.m_Avatar.assign(roomChr.m_Avatar);
            }

            if (m_EntranceCommDataBase != null)
            {
                // If the update concerns the local player (names compared ignoring case), the
                // entrance character is refreshed too.
                if (SysImport.strIsEqualIgnoreCase(m_EntranceCommDataBase.m_Character.m_Name, chrBase.m_Name))
                {
                    m_EntranceCommDataBase.m_Character.assign(chrBase);
                }
            }

            // Returns the user's list index: the existing one after assign, or the new position
            // after appending.
            int idx = m_UserList.indexOf(chrBase.m_Name);
            if (idx == -1)
            {
                TGameRoomCharacter player = createUserWithBaseInfo(chrBase);
                return m_UserList.add(player);
            }
            else
            {
                ((TGameRoomCharacter)m_UserList[idx]).assign(chrBase);
                return idx;
            }
        }
        #region // Readonly

        public bool getIsViewer(int seatIndex)
        {
            // Example with minPlayerCount 4: seats 0 to 3 are players, while -1 and 4 or above are
            // viewers.
            return seatIndex < 0 || seatIndex >= TOnlineGameInfos.instance().minPlayerCount;
        }

        public bool isViewer
        {
            get
            {
                return getIsViewer(m_SeatIdx);
            }
        }

        public bool isInDelegate
        {
            get
            {
                // Only a seated player in a started game can be in server delegate mode.
                if (!isViewer && m_GameStarted)
                {
                    TGameRoomCharacter player = self;
                    if (player != null)
                    {
                        return player.m_IsInSvrDelegate;
                    }
                }
                return false;
            }
        }

        public string selfName
        {
            get
            {
                return m_EntranceCommDataBase.m_Character.m_Name;
            }
        }

        public TGameServerBase serverInfo
        {
            get
            {
                return m_EntranceCommDataBase.m_SelectedServer;
            }
        }

        public TMoneyType moneyType
        {
            get
            {
                return serverInfo.m_MoneyType;
            }
        }

        public int joinedPlayerCount
        {
            get
            {
                return m_JoinedPlayerIdxsDic.Count;
            }
        }

        public TGameRoomCharacter self
        {
            get
            {
                // Goes through getPlayerInfoBySeatIdx, so reading this for an unmapped player seat
                // appends a placeholder to m_UserList.
                return getPlayerInfoBySeatIdx(m_SeatIdx);
            }
        }

        #endregion //ReadOnly
    }
}
