/*
 * Sits between a room communication object and a room scene. The communication side calls the
 * did/update methods, which are passed to the scene while one is attached. The scene calls the
 * require/request methods and read-only properties, which go to the communication object or read
 * its refDataBase. init wires both sides with this controller as their delegate, and update ticks
 * both each frame. exitGameRoom detaches and closes both, then reports a snapshot of the room data
 * to this controller's own delegate. The forwards check for null first, so calls after teardown do
 * nothing or return defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using ChatInfo;

namespace GameBase
{
    public class RoomControllerBase : IControllerBase, IRoomCommBaseDelegate, IRoomSceneBaseDelegate
    {
        /// <summary>
        /// Set by init; set to null again by exitGameRoom or close.
        /// </summary>
        protected RoomCommBase m_RoomCommBase = null;
        protected IRoomSceneBase m_RoomSceneBase = null;
        protected IRoomControllerDelegate m_Delegate = null;

        #region IRoomCommDelegate

        public RoomControllerBase()
        {
        }

        public virtual void exitGameRoom()
        {
            // Stays null when no communication object is attached, and the delegate then receives
            // null.
            RoomCommDataBase roomDB = null;
            if (m_RoomCommBase != null)
            {
                // The snapshot has to be taken before closeComm runs and before the reference is
                // dropped.
                roomDB = m_RoomCommBase.cloneDataBase();
                // Detaching first keeps callbacks raised while closing from reaching this
                // controller.
                m_RoomCommBase.setDelegateBase(null);
                m_RoomCommBase.closeComm();
                m_RoomCommBase = null;
            }
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.setDelegateBase(null);
                m_RoomSceneBase = null;
            }
            // The delegate is told last, when both sides are detached, so it sees a controller
            // that forwards nothing more.
            if (m_Delegate != null)
            {
                m_Delegate.didReceiveExitOnlineGame(this, roomDB);
            }
        }

        public void close()
        {
            // Same teardown as exitGameRoom, but with no data snapshot and no delegate notice.
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.setDelegateBase(null);
                m_RoomCommBase.closeComm();
                m_RoomCommBase = null;
            }
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.setDelegateBase(null);
                m_RoomSceneBase = null;
            }
        }

        public void setDelegate(IRoomControllerDelegate ctrlDelegate)
        {
            m_Delegate = ctrlDelegate;
        }

        public virtual void didReceiveRoomError(string err)
        {
            // Like the other callbacks in this region, it is dropped silently when no scene is
            // attached.
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveRoomError(err);
            }
        }

        /// <summary>
        /// Raises the receive player info event.
        /// </summary>
        /// <param name="seatIdx">Seat index.</param>
        /// <param name="chr">Chr.</param>
        public virtual void updateUserBaseInfo(int seatIdx, TGameRoomCharacter chr)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateUserBaseInfo(seatIdx, chr);
            }
        }

        public virtual void didReceiveDressExpired(TDressExpiredMessage msg)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveDressExpired(msg);
            }
        }

        public void updateAvatarInfos(int seatIdx, TCharacterBase chr, bool isCompletion)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateAvatarInfos(seatIdx, chr, isCompletion);
            }
        }

        public void updateAllUserInfo(List<TGameRoomCharacter> chrs)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateAllUserInfo(chrs);
            }
        }

        public void updateRemainOperationTimeInfo(int seatIdx, int msRemainTime, bool needEffect)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateRemainOperationTimeInfo(seatIdx, msRemainTime, needEffect);
            }
        }

        public void updateCountdownInfo(int seatIdx, int msCountdownTime, bool usedBank)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateCountdownInfo(seatIdx, msCountdownTime, usedBank);
            }
        }

        public void didReceiveChat(TChatInfo info)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveChat(info);
            }
        }

        public virtual void didReceivePlayerJoined(int seatIdx, TGameRoomCharacter chr)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceivePlayerJoined(seatIdx, chr);
            }
        }

        public void didReceivePlayerExitRoom(int seatIdx, bool isSelfExit)
        {
            // The scene hears only about exits from player seats below minPlayerCount; a viewer
            // leaving is not shown.
            if (seatIdx < TOnlineGameInfos.instance().minPlayerCount)
            {
                if (m_RoomSceneBase != null)
                {
                    m_RoomSceneBase.didReceivePlayerExitRoom(seatIdx, isSelfExit);
                }
            }
            // When the local player exits, the whole room is left, whatever the seat.
            if (isSelfExit)
            {
                exitGameRoom();
            }
        }

        public void didReceiveBindingReturnGoldInfo(TBindingReturnGoldInfo returnInfo)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveBindingReturnGoldInfo(returnInfo);
            }
        }

        public void didReceiveWaitingToStartGame(bool needCountdown, int msCountdown)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveWaitingToStartGame(needCountdown, msCountdown);
            }
        }

        public void didReceiveChangeRoom(string oldRoomName, string newRoomName)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveChangeRoom(oldRoomName, newRoomName);
            }
        }

        public void didReceiveGameHistory(bool isInHistory)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveGameHistory(isInHistory);
            }
        }

        public void pushDataList(List<string> dataLst, long timeTicks)
        {
            // Runs the other way from the surrounding callbacks: data lists and their time stamp
            // are handed to the communication object.
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.pushDataList(dataLst, timeTicks);
            }
        }

        public void updateActivePlayer(int seatIdx)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateActivePlayer(seatIdx);
            }
        }

        public virtual void didReceiveGuideMessage(TGuideMessage guideMessage)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveGuideMessage(guideMessage);
            }
        }

        public void didReceivePlayerReady(int seatIdx, bool ready)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceivePlayerReady(seatIdx, ready);
            }
        }

        public void updatePlayerState(int seatIdx, TUserState st)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updatePlayerState(seatIdx, st);
            }
        }

        public void didReceiveGameStarted()
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveGameStarted();
            }
        }

        public void didReceiveGameBalance()
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveGameBalance();
            }
        }

        public void didReceiveServerDelegate(int seatIdx, bool isDelegate)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.didReceiveServerDelegate(seatIdx, isDelegate);
            }
        }

        public void updateSelfIsQueueing(bool isQueueing)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateSelfIsQueueing(isQueueing);
            }
        }

        public void requireQueueJoinRoom(bool isQuque)
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.requireQueueJoinRoom(isQuque);
            }
        }

        public void updateNetDelayState(bool isOverTime)
        {
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.updateNetDelayState(isOverTime);
            }
        }

        public int selfSeatIdx
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    // Returns -1 without a communication object, the same value the room data uses
                    // for no seat.
                    return m_RoomCommBase.selfSeatIdx;
                }
                return -1;
            }
        }

        #endregion //IRoomCommDelegate

        #region IRoomSceneDelegate

        public RoomCommDataBase requireCloneData()
        {
            if (m_RoomCommBase != null)
            {
                return m_RoomCommBase.cloneDataBase();
            }
            return null;
        }

        public virtual void requireCancelDelegate()
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.cancelDelegate();
            }
        }

        public virtual void requireExitGameRoom()
        {
            // Nothing is torn down here. In this class teardown runs from exitGameRoom, which
            // didReceivePlayerExitRoom calls on the local player's exit.
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.requireExitRoom();
            }
        }

        public virtual void requestToStart()
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.requestToStart();
            }
        }

        public virtual void restartGame()
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.restart();
            }
        }

        public void retainSuperBlockCount()
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.retainSuperBlockCount();
            }
        }

        public void releaseSuperBlockCount()
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.releaseSuperBlockCount();
            }
        }

        public void RetainBlockCount(DispatchMessage.TChannel channel)
        {
            if (m_RoomCommBase != null)
            {
                // Per-channel counts are passed to the communication object as they are.
                m_RoomCommBase.RetainBlockCount(channel);
            }
        }

        public void ReleaseBlockCount(DispatchMessage.TChannel channel)
        {
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.ReleaseBlockCount(channel);
            }
        }



        public TGameRoomCharacter clonePlayerBySeatIdx(int seatIdx)
        {
            if (m_RoomCommBase != null)
            {
                // The lookup builds a placeholder for an empty seat, so this can return a blank
                // character instead of null and may add it to the user list.
                TGameRoomCharacter player = m_RoomCommBase.refDataBase.getPlayerInfoBySeatIdx(seatIdx);
                return player == null ? null : (TGameRoomCharacter)player.deepCopy();
            }
            return null;
        }

        public int playerCountInSeat
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    // Counts entries in the seat map, which includes the local player and any seat
                    // mapped by a placeholder lookup.
                    return m_RoomCommBase.refDataBase.joinedPlayerCount;
                }
                return 0;
            }
        }

        public bool getPlayerIsReady(int seatIdx)
        {
            if (m_RoomCommBase != null)
            {
                // An empty player seat yields a placeholder whose m_Ready is false after reset, so
                // the result is false.
                TGameRoomCharacter player = m_RoomCommBase.refDataBase.getPlayerInfoBySeatIdx(seatIdx);
                if (player != null)
                {
                    return player.m_Ready;
                }
            }
            return false;
        }

        public string curJoinedServerId
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    // Reads the server selected in the entrance data.
                    return m_RoomCommBase.refDataBase.serverInfo.m_ServerId;
                }
                return string.Empty;
            }
        }

        public TGameServerBase requireCloneCurServer()
        {
            if (m_RoomCommBase != null)
            {
                return m_RoomCommBase.refDataBase.serverInfo.deepCopy();
            }
            return null;
        }

        public string roomName
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_RoomName;
                }
                return string.Empty;
            }
        }

        public bool isInGameHistroy
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_IsInGameHistroy;
                }
                return false;
            }
        }

        public long getMoney(int seatIndex)
        {
            if (m_RoomCommBase == null)
            {
                return 0;
            }
            TGameRoomCharacter player = m_RoomCommBase.refDataBase.getPlayerInfoBySeatIdx(seatIndex);
            // Returns 0 both when there is no communication object and when there is no player.
            return player == null ? 0 : player.m_Chip;
        }

        public TSex getSex(int seatIndex)
        {
            if (m_RoomCommBase != null)
            {
                TGameRoomCharacter player = m_RoomCommBase.refDataBase.getPlayerInfoBySeatIdx(seatIndex);
                if (player != null)
                {
                    return player.m_Sex;
                }
            }
            // Falls back to sxFemale when there is no communication object.
            return TSex.sxFemale;
        }

        public int makerSeatIdx
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_MakerSeatIdx;
                }
                return -1;
            }
        }

        public int maxBidTime
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_MsMaxBetTime;
                }
                return 0;
            }
        }

        public int maxPlayingTime
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_MsMaxPlayingCardTime;
                }
                return 0;
            }
        }

        public bool isCanStartGame
        {
            get
            {
                bool bret = false;
                if (m_RoomCommBase != null)
                {
                    // True only when a communication object exists, the local player holds a
                    // player seat, no game is running and the local player is not yet ready. Once
                    // ready, it stays false until m_Ready is cleared.
                    if (!m_RoomCommBase.refDataBase.isViewer && !m_RoomCommBase.refDataBase.m_GameStarted)
                    {
                        bret = !getPlayerIsReady(m_RoomCommBase.selfSeatIdx);
                    }
                }
                return bret;
            }
        }

        public bool selfIsViewer
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.isViewer;
                }
                // Without a communication object the local player counts as a viewer.
                return true;
            }
        }

        public int tax
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.serverInfo.m_Tax;
                }
                return 0;
            }
        }

        public TMoneyType moneyType
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.moneyType;
                }
                // mtNone when there is no communication object.
                return TMoneyType.mtNone;
            }
        }

        public bool isInDelegate
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.isInDelegate;
                }
                return false;
            }
        }

        public bool isSingleGame
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_IsSingleGame;
                }
                // Defaults to true when there is no communication object.
                return true;
            }
        }

        public bool isGameStarted 
        {
            get
            {
                if (m_RoomCommBase != null)
                {
                    return m_RoomCommBase.refDataBase.m_GameStarted;
                }
                return false;
            }
        }

        #endregion //IRoomSceneDelegate	

        #region IController

        public override void update(long msElapsed)
        {
            // Communication is updated before the scene, so the scene ticks after the
            // communication side has handled the same elapsed time.
            if (m_RoomCommBase != null)
            {
                m_RoomCommBase.update(msElapsed);
            }
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.update(msElapsed);
            }
        }


        #endregion //IController

        #region Init


        public void init(CommBase commBase, IRoomSceneBase sceneBase, bool isSingleGame)
        {
            // The cast throws InvalidCastException for a CommBase that is not a RoomCommBase; null
            // passes through.
            m_RoomCommBase = (RoomCommBase)commBase;
            m_RoomSceneBase = sceneBase;

            if (m_RoomCommBase != null)
            {
                // The single-game flag is stored in the room data before either delegate is
                // attached.
                m_RoomCommBase.refDataBase.m_IsSingleGame = isSingleGame;
                m_RoomCommBase.setDelegateBase(this);
            }
            if (m_RoomSceneBase != null)
            {
                m_RoomSceneBase.setDelegateBase(this);

                if (!isSingleGame)
                {
                    // Reads m_RoomCommBase without a null check, so an online game with a scene
                    // needs a communication object.
                    m_RoomSceneBase.didReceivePlayerJoined(m_RoomCommBase.selfSeatIdx, m_RoomCommBase.cloneSelfInfo());
                }
            }
            if (m_RoomCommBase != null)
            {
                // Called last, after both delegates are set and the self join has been announced.
                m_RoomCommBase.releaseSuperBlockCount();
            }
        }

        #endregion //Init
    }
}
