/*
 * Bridges the room layer and the game model. It extends RoomControllerBase, answers RoomComm
 * callbacks as IRoomCommDelegate, answers the scene as IRoomSceneDelegate, and serves seat and
 * player lookups to TGameController as its IUserInfoManager. CreateGameController has to run
 * before the members that use m_GameController without a null check: updateUserBaseInfo,
 * didReceivePlayerJoined, requireCancelDelegate and GameData. refLandlordComm and refLandlordScene
 * cast the base fields, so those fields must hold RoomComm and IRoomScene instances.
 */
using Billiards.Game;
using GameBase;
using GameModel;
using ScripCardType;
using System.Collections.Generic;
using UILogic;

namespace GameBase
{
    public class RoomController : RoomControllerBase, GameModel.IUserInfoManager, IRoomCommDelegate, IRoomSceneDelegate
    {
        protected GameModel.TGameController m_GameController = null;
        public RoomController()
        {
        }

        void IRoomCommDelegate.didReceivePlayerUpgrade(int seatIndex)
        {
            if (refLandlordScene != null)
            {
                refLandlordScene.didReceivePlayerUpgrade(seatIndex);
            }
        }

        public void CreateGameController(DispatchMessage dispatch, IModelSendData sendData)
        {
            // Creates the controller only once, so later calls keep the first dispatcher and
            // sender.
            if(m_GameController == null)
            {
                m_GameController = new GameModel.TGameController(dispatch, sendData);
                m_GameController.SetUserInfoManager(this);
            }
        }

        public void SetGameControllerScene(GameModel.IGameModelScene gameModelScene)
        {
            if(m_GameController != null)
            {
                m_GameController.InitController(gameModelScene);
            }
        }

        public override void updateUserBaseInfo(int seatIdx, TGameRoomCharacter chr)
        {
            // While a game is running, base-info updates for a seat are dropped and the existing
            // character stays.
            if (m_GameController.IsGameStarted)
            {
                return;
            }
            base.updateUserBaseInfo(seatIdx, chr);
        }

        public void initController(RoomComm roomComm, IRoomScene roomScene, bool isSingleGame)
        {
            // Base init comes first. The delegate wiring below is skipped when the cast comm or
            // scene is null.
            init(roomComm, roomScene, isSingleGame);
            if (refLandlordComm != null)
            {
                refLandlordComm.setLandlordDelegate(this);
            }

            if (refLandlordScene != null)
            {
                refLandlordScene.setSceneDelegate(this);
            }
        }

        /// <summary>
        /// With no comm object or an empty seat, the sex falls back to female.
        /// </summary>
        public TSex getPlayerSexBySeatIdx(int seatIdx)
        {
            if (refLandlordComm != null)
            {
                TGameRoomCharacter chr = refLandlordComm.refLandlordData.getPlayerInfoBySeatIdx(seatIdx);
                if (chr != null)
                {
                    return chr.m_Sex;
                }
            }
            //默认座位性别
            return TSex.sxFemale;
        }

        public int GetSelfSeatIndex()
        {
            if (refLandlordComm != null)
            {
                return refLandlordComm.refLandlordData.m_SeatIdx;
            }
            // -1 signals that no comm object is set.
            return -1;
        }

        public List<TGameRoomCharacter> GetRoomCharacterList()
        {
            if (refLandlordComm != null)
            {
                return refLandlordComm.refLandlordData.CloneRoomCharacter;
            }
            // Returns null, not an empty list, when no comm object is set.
            return null;
        }

        public RoomComm refLandlordComm
        {
            get
            {
                return (RoomComm)m_RoomCommBase;
            }
        }

        public IRoomScene refLandlordScene
        {
            get
            {
                return (IRoomScene)m_RoomSceneBase;
            }
        }

        // For 换座位
        public void ResetRoomScene(GameRoomScene roomScene)
        {
            m_RoomSceneBase = roomScene;
            m_RoomSceneBase.setDelegateBase(this);
        }

        public override void restartGame()
        {
            base.restartGame();
            if(m_GameController != null)
            {
                // The game model restarts after the base restart, so its state follows the room
                // reset.
                m_GameController.Restart();
            }
        }

        public void requestOutCard(TScripCardNo no)
        {
        }

        public void requestChat(string destName, string content)
        {
            refLandlordComm.requireChat(destName, content);
        }

        public TCharacterBase GetUserInfo(TSeatType seat)
        {
            return m_RoomCommBase.refDataBase.getPlayerInfoBySeatIdx(GetSeatIndexBySeatType(seat));
        }

        public int GetSeatIndexBySeatType(TSeatType seatType)
        {
            // The seat index is derived from this client's own seat with getMapSeatIdx, so it
            // depends on GetSelfSeatIndex.
            return this.GetSelfSeatIndex().getMapSeatIdx(seatType);
        }

        public int GetTax()
        {
            return refLandlordComm.cloneDataBase().serverInfo.m_Tax;
        }

        public string GetSecenId()
        {
            return refLandlordComm.cloneDataBase().serverInfo.m_ServerId;
        }

        public void clearOtherPlayersInRoom()
        {
            refLandlordScene.clearOtherPlayersInRoom();
        }

        public override void didReceivePlayerJoined(int seatIdx, TGameRoomCharacter chr)
        {
            base.didReceivePlayerJoined(seatIdx, chr);
            // Only this client's own join fills GameData with the room, server and tax. Every
            // join, own or not, records the player's name by seat in TShareData.
            if (seatIdx == GetSelfSeatIndex())
            {
                m_GameController.GameData.SelfSeatIndex = seatIdx;
                m_GameController.GameData.RoomId = refLandlordComm.cloneDataBase().m_RoomName;
                m_GameController.GameData.ServerName = refLandlordComm.cloneDataBase().serverInfo.m_ServerName;
                m_GameController.GameData.Tax = GetTax();
            }
            TShareData.Instance.PlayerJoin(seatIdx, chr.m_Name);
        }

        public override void requireCancelDelegate()
        {
            m_GameController.CancelDelegate();
        }

        public TGameData GameData
        {
            get
            {
                return m_GameController.GameData;
            }
        }

        public TCharacterBase WinCharacter
        {
            get
            {
                return refLandlordComm.cloneDataBase().getPlayerInfoBySeatIdx(GameData.WinSeatIndex);
            }
        }
    }
}
