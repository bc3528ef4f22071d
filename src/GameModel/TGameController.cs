/*
 * Sits between the message handler and the game scene and works in both directions. Incoming
 * events arrive through the IGameCommDelegate methods, which update the shared TGameData (per-seat
 * hands, huxi, win records, money) and notify the scene. Outgoing player choices arrive through
 * the IGameSceneDelegate methods, which build a protocol message from the room id, this seat and
 * the current ActionKey, then send it. ActionKey and IsInChooseHit in GameData link the two
 * directions: server prompts for this seat set them, while a hit, a cancel or a DaCard for this
 * seat resets them. Restart zeroes the deal counter and resets the game data.
 */
using System.Collections.Generic;
using GameBase;
using ModelBase;
using ScripCardType;
using UnityEngine;

namespace GameModel
{
    public class TGameController : TGameControllerBase, IGameCommBaseDelegate, IGameSceneDelegate, IGameCommDelegate
    {
        /// <summary>
        /// Counts deal messages since construction or the last Restart. The scene is told dealing
        /// is complete only when the count reaches exactly 4, so a fifth message does not repeat
        /// the notice.
        /// </summary>
        private int m_DealCardCount;

        /// <summary>
        /// The as-cast yields null unless m_Comm is a TGameComm, which CreateComm returns. The comm
        /// then forwards every parsed message to this object.
        /// </summary>
        public TGameController(DispatchMessage dispatch, IModelSendData sendData)
            : base(dispatch, sendData)
        {
            (m_Comm as TGameComm).SetDelegate(this);
        }

        /// <summary>
        /// Acts only while the server has opened the hit window for this seat through
        /// didReceiveChooseHit. The stored ActionKey is echoed back and then set to -1, while
        /// IsInChooseHit stays true until a DaCard for this seat arrives.
        /// </summary>
        void IGameSceneDelegate.doHitCard(TScripCardNo cardNo)
        {
            if (!GameData.IsInChooseHit)
            {
                return;
            }
            List<string> sendStrList = CombinationProtocol.HitCard(GameData.RoomId, GameData.SelfSeatIndex, cardNo, GameData.ActionKey);
            SendData(sendStrList);
            GameData.ActionKey = -1;
        }
        /// <summary>
        /// Unlike doHitCard, this method and doButtCard, doWinCard and doNullCard below check no
        /// window and leave ActionKey as it is. The key is reset by a select-action cancel or by a
        /// DaCard for this seat.
        /// </summary>
        void IGameSceneDelegate.doEatCard(TScripCardNo cardNo, TEatType eatType, TEatType firstBiType, TEatType secondBiType)
        {
            Debug.Log(string.Format("cardNo:{0} eatType:{1} firstBiType:{2} secondBiTpye:{3}", cardNo, eatType, firstBiType, secondBiType));
            List<string> sendStrList = CombinationProtocol.EatCard(GameData.RoomId, GameData.SelfSeatIndex, cardNo, eatType, firstBiType, secondBiType, GameData.ActionKey);
            SendData(sendStrList);
        }
        void IGameSceneDelegate.doButtCard(TScripCardNo cardNo)
        {
            List<string> sendStrList = CombinationProtocol.ButtCard(GameData.RoomId, GameData.SelfSeatIndex, cardNo, GameData.ActionKey);
            SendData(sendStrList);
        }

        void IGameSceneDelegate.doWinCard(TScripCardNo cardNo)
        {
            List<string> sendStrList = CombinationProtocol.WinCard(GameData.RoomId, GameData.SelfSeatIndex, cardNo, GameData.ActionKey);
            SendData(sendStrList);
        }

        void IGameSceneDelegate.doNullCard()
        {
            List<string> sendStrList = CombinationProtocol.NullCard(GameData.RoomId, GameData.SelfSeatIndex, GameData.ActionKey);
            SendData(sendStrList);
        }

        /// <summary>
        /// Adds each dealt batch to the named seat's hand, and after the fourth message tells the
        /// scene that dealing is finished. Unlike most handlers here it calls the scene without a
        /// null check, so a scene must already be set.
        /// </summary>
        void IGameCommDelegate.DisposeDealCard(TDealCard dealCard)    //发牌
        {
            GameData[dealCard.SeatIndex].AddHandCardNos(dealCard.CardNos);
            m_DealCardCount++;
            if (m_DealCardCount == 4)
            {
                RefGameModelScene.didReceiveDealedCardsCompletion();
            }
        }

        void IGameCommDelegate.DisposeDealCardLastCard(TDealCardLast data)    //发牌结束
        {
            GameData.DealCardLast = data;
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveDealedCardsLast(data.CardNo);
            }
        }

        void IGameCommDelegate.DidReceiveDealedCardLastInHand()
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveDealedCardLastInHand();
            }
        }

        /// <summary>
        /// Prompts for other seats are ignored. The key is stored so that the reply sent by
        /// doEatCard, doButtCard, doWinCard or doNullCard carries it. The scene is called without a
        /// null check.
        /// </summary>
        void IGameCommDelegate.DisposeSelectAction(TSelectAction data)
        {
            if (data.SeatIndex != GameData.SelfSeatIndex)
            {
                return;
            }
            GameData.ActionKey = data.ActionKey;
            Debug.Log("DisposeSelectAction:" + data.ActionKey);
            RefGameModelScene.didReceiveSelectAction(data);
        }

        /// <summary>
        /// -1 marks that no key is pending. As with the prompt, a cancel for another seat changes
        /// nothing.
        /// </summary>
        void IGameCommDelegate.DisposeSelectActionCancel(TSelectActionCancel data)
        {
            if (data.SeatIndex != GameData.SelfSeatIndex)
            {
                return;
            }
            GameData.ActionKey = -1;
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveSelectActionCancel(data);
            }
        }

        void IGameCommDelegate.DisposeSeizeCard(TSeizeCard data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveSeizeCard(data);
            }
        }

        /// <summary>
        /// The record is only stored on the target seat; the scene is not notified.
        /// </summary>
        void IGameCommDelegate.DisposeTableHuXi(TTableHuXi data)  //桌面胡息
        {
            GameData[data.ToSeatIndex].TableHuXi = data;
        }
        /// <summary>
        /// Seats outside 0 to minPlayerCount - 1 are ignored. With a minPlayerCount of 3, for
        /// example, a SeatIndex of 3 or -1 changes nothing.
        /// </summary>
        void IGameCommDelegate.DisposeBaKuai(TBaKuai data)  //把块
        {
            if (data.SeatIndex >= 0 &&
                data.SeatIndex < TOnlineGameInfos.instance().minPlayerCount)
            {
                GameData[data.SeatIndex].IsBaKuai = data.IsBaKuai;
            }
        }
        void IGameCommDelegate.DisposeWeiCard(TWeiCard data)  //偎牌
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveWeiCard(data);
            }
        }
        void IGameCommDelegate.DisposePaoCard(TPaoCard data)  //跑牌
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceivePaoCard(data);
            }
        }
        void IGameCommDelegate.DisposeTiCard(TTiCard data)    //提牌
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveTiCard(data);
            }
        }
        void IGameCommDelegate.DisposeBuZhang(TBuZhang data)  //补张
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveBuZhang(data);
            }
        }
        /// <summary>
        /// When this seat's DaCard comes back, the hit window closes and the key is cleared, so
        /// doHitCard does nothing until the next ChooseHit. The scene is told about every seat's
        /// DaCard.
        /// </summary>
        void IGameCommDelegate.DisposeDaCard(TDaCard data)	//打牌
        {
            if (data.SeatIndex == GameData.SelfSeatIndex)
            {
                GameData.IsInChooseHit = false;
                GameData.ActionKey = -1;
            }
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveDaCard(data);
            }
        }
        void IGameCommDelegate.DisposeEatCard(TEatCard data)    //吃牌
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveEatCard(data);
            }
        }
        void IGameCommDelegate.DisposeButtCard(TButtCard data)  //碰牌
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveButtCard(data);
            }
        }
        /// <summary>
        /// The record is stored before the scene is notified, so the scene can read it from
        /// GameData.
        /// </summary>
        void IGameCommDelegate.DisposeWinCard(TWinCard data)    //胡牌
        {
            GameData.WindCard = data;
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveWinCard(data);
            }
        }
        void IGameCommDelegate.DisposeWinNone(TWinNone data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveWinNone();
            }
        }
        void IGameCommDelegate.DisposeRunAway(TRunAway data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveRunAway(data);
            }
        }
        void IGameCommDelegate.DisposeReturn(TReturn data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveReturn(data);
            }
        }
        /// <summary>
        /// Clearing first means a repeated hand message leaves that seat holding exactly the cards
        /// in the message.
        /// </summary>
        void IGameCommDelegate.DisposeHandCard(THandCard data)    //重连手牌
        {
            TPlayerGameData gameData = GameData.PlayerGameDatas[data.SeatIndex];
            gameData.ClearHandCard();
            gameData.AddHandCardNos(data.CardNos);
        }
        /// <summary>
        /// Replaces the whole base card list in the same way as the hand above.
        /// </summary>
        void IGameCommDelegate.DisposeShengCard(TScripCardNo[] cardNos)    //重连剩余牌
        {
            GameData.BaseCardNos.Clear();
            GameData.BaseCardNos.AddRange(cardNos);
        }
        void IGameCommDelegate.DisposeHandWeiCard(THandWeiCard data)  //重连偎手牌
        {
            TPlayerGameData gameData = GameData.PlayerGameDatas[data.SeatIndex];
            gameData.HandWeiCard = data;
        }
        void IGameCommDelegate.DisposeHandTiCard(THandTiCard data)    //重连提手牌
        {
            TPlayerGameData gameData = GameData.PlayerGameDatas[data.SeatIndex];
            gameData.HandTiCard = data;
        }
        void IGameCommDelegate.DisposeCountDown(List<TCountDown> data, long receiveTimeTicks)  //倒计时
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveCountDown(data, receiveTimeTicks);
            }
        }

        /// <summary>
        /// Opens the hit window only for this seat. It stores the key that doHitCard will send and
        /// sets IsInChooseHit.
        /// </summary>
        void IGameCommDelegate.didReceiveChooseHit(int actionKey, int seatIndex)
        {
            if (seatIndex != GameData.SelfSeatIndex)
            {
                return;
            }
            GameData.ActionKey = actionKey;
            GameData.IsInChooseHit = true;
        }
        /// <summary>
        /// The scene gets no argument and reads the stored record from GameData.
        /// </summary>
        void IGameCommDelegate.DisposeWinPaiXing(TWinPaiXing data)
        {
            GameData.WinPaiXing = data;
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveWinPaiXing();
            }
        }
        void IGameCommDelegate.DisposeFenDing(TFenDing data)
        {
            GameData.FenDing = data;
        }
        /// <summary>
        /// Index i of the list is seat i. The comm layer always supplies three values, so seats 0
        /// to 2 are updated.
        /// </summary>
        void IGameCommDelegate.DisposeChangeMoney(List<int> data)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                GameData[i].ChangeMoney = data[i];
            }
        }

        /// <summary>
        /// The as-cast yields null if the base data is not a TGameData; CreateGameData supplies
        /// one.
        /// </summary>
        public TGameData GameData
        {
            get
            {
                return m_GameData as TGameData;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when no game data exists yet.
        /// </summary>
        public bool IsGameStarted
        {
            get
            {
                return (m_GameData != null && m_GameData.IsGameStarted);
            }
        }

        protected override TModelCommBase CreateComm()
        {
            return new TGameComm();
        }

        protected override TGameDataBase CreateGameData()
        {
            return new TGameData();
        }

        /// <summary>
        /// Zeroing the counter lets the next four deal messages trigger the completion notice
        /// again.
        /// </summary>
        public void Restart()
        {
            m_DealCardCount = 0;
            GameData.Restart();
        }

        /// <summary>
        /// Sends a delegate request with false for this seat, reading the room and seat from
        /// m_GameData.
        /// </summary>
        public void CancelDelegate()
        {
            var sendStrList = RoomClientMsgFormat.formatRequireDelegate(m_GameData.RoomId, m_GameData.SelfSeatIndex, false);
            SendData(sendStrList);
        }
        /// <summary>
        /// After the base initialisation, hands this controller to the scene so that player actions
        /// reach the IGameSceneDelegate methods above.
        /// </summary>
        public override void InitController(IGameModelScene gameModelScene)
        {
            base.InitController(gameModelScene);
            RefGameModelScene.SetGameSceneDelegate(this);
        }

        private IGameModelScene RefGameModelScene
        {
            get
            {
                if (m_GameModelScene == null)
                {
                    return null;
                }
                else
                {
                    return (IGameModelScene)m_GameModelScene;
                }
            }
        }
        public void didReceiveWuFuAlarm(TWuFuAlarm data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.didReceiveWuFuAlarm(data);
            }
        }

        public void DidReceivedKanCard(TKanCard data)
        {
            if (RefGameModelScene != null)
            {
                RefGameModelScene.DidReceivedKanCard(data);
            }
        }
        /// <summary>
        /// Applies the same seat-range check as DisposeBaKuai; out-of-range seats are ignored.
        /// </summary>
        public void didReceiveWinHuaYang(TWinHuaYang data)
        {
            if (data.WinSeatIndex >= 0 &&
                data.WinSeatIndex < TOnlineGameInfos.instance().minPlayerCount)
            {
                GameData[data.WinSeatIndex].WinHuaYang = data;
            }
        }
        public TCharacterBase GetUserInfo(TSeatType seat)
        {
            return m_UserInfoMgr.GetUserInfo(seat);
        }
    }
}
