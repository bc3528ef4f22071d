/*
 * Receives game events through interface callbacks and turns each into screen animation, using a
 * delegate that supplies game data and takes the player's chosen actions. Absolute seat indexes
 * from event data are mapped to screen-relative seat types through the delegate's SelfSeatIndex.
 * Most animated handlers retain a block count on the default channel before starting and release
 * it in the animation's completion callback, so the delegate's message processing stays held until
 * the animation ends. Animations are disabled whenever the game data says a history replay is
 * running. Button input is routed back to the delegate using the last selection action stored by
 * didReceiveSelectAction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using GameBase;
using TChannel = GameBase.DispatchMessage.TChannel;
using UnityEngine.UI;
using Framework.Core;
using GameModel;
using Components.Queue;

namespace GameModel {
    public class GameModelScene : MonoBehaviour, IGameModelSceneBase, IGameModelScene {
        /// <summary>
        /// Set by SetGameSceneDelegate. Only the seat-mapping and block-count helpers check it for
        /// null; every event handler dereferences it directly, so the delegate must be set before
        /// events arrive.
        /// </summary>
        private IGameSceneDelegate m_delegate;

        public RoomToolBar m_ToolBar;
        public RoomPlayerManager m_RoomPlayerMgr;
        public DealCardMachine m_DealCardMachine;
        public OperationBar m_OperationBar;
        public EatMatchPopupManager m_EatMatchPop;
        public GameOverLayer m_GameOverLayer;
        public GameObject winnerHandCardRoot;

        /// <summary>
        /// Stored only when a selection has time left. Later button presses read its card number,
        /// so a stale value from an earlier action is used if no new one was stored.
        /// </summary>
        private TSelectAction m_LastSelectAction;

        public GameObject RootGameObject;

        public Button BtnStart;
        public ChatManager m_ChatManager;
        public RoomBalanceManager roomBalanceManager;
        /// <summary>
        /// Holds the most recently awakened scene and is reset to null in OnDestroy, so readers
        /// must allow for null between scenes.
        /// </summary>
        private static GameModelScene m_InstanceScene;

        public static GameModelScene InstanceScene {
            get { return m_InstanceScene; }
        }

        void Awake() {
            m_InstanceScene = this;
        }

        void OnDestroy() {
            m_InstanceScene = null;
        }

        void Start() {
            m_RoomPlayerMgr.Init();
        }

        /// <summary>
        /// Clears the sprite queue, hides the start button and disables the return button for the
        /// round. The dealer seat is stored as a screen seat type, which later deal offsets are
        /// computed from.
        /// </summary>
        public void didReceivedBeginPlay(TBeginPlay data) {
            QueueSprite.ClearInstance();
            BtnStart.gameObject.SetActive(false);
            m_ToolBar.m_BtnReturn.interactable = false;
            m_RoomPlayerMgr.DealerSeat = SeatIndexToSeatType(data.DelearIndex);
            m_RoomPlayerMgr.GameStart();
            m_ChatManager.EnableChat = true;

            AudioSourceMgr.instance().m_BackgroundAudio.mute = true;
            AudioSourceMgr.instance().playStartGame();
            
            GAImportBase.StartGame(TShareData.Instance.CurServerId, m_delegate.GameData.IsInHistroy);
        }

        /// <summary>
        /// Returns the seat offset from the giver to the receiver, modulo minPlayerCount, or -1
        /// when there is no giver. For example, with 3 players, from 0 to 2 gives (0 - 2 + 3) % 3 =
        /// 1. Adding the player count keeps the left side non-negative for in-range indexes.
        /// </summary>
        int getOppDirection(int fromSeatIndex, int toSeatIndex) {
            return fromSeatIndex != -1 ? (fromSeatIndex - toSeatIndex + TOnlineGameInfos.instance().minPlayerCount) %
                                         TOnlineGameInfos.instance().minPlayerCount : -1;
        }

        public void didReceiveDealedCardsCompletion() {
            this.RetainBlockCount();
            // Reads the hand of the seat shown at the bottom, which is the local player's absolute
            // index after mapping.
            List<ScripCardType.TScripCardNo> cardNos = m_delegate.GameData[this.SeatTypeToSeatIndex(TSeatType.stBottom)].HandCardNos;
            CardListSprite[] cards = m_RoomPlayerMgr.GetDealCardLayers();
            // The offset depends on the integer value of the dealer's seat type. For example, with
            // 3 card layers and DealerSeat value 1, (3 - 1) % 3 = 2; a dealer value of 0 gives 0.
            int offset = (cards.Length - (int)m_RoomPlayerMgr.DealerSeat) % cards.Length;
            m_DealCardMachine.InitDealCard(cards, offset, cardNos,
                () =>
                {
                    m_RoomPlayerMgr.InitHandCard(!m_delegate.GameData.IsInHistroy);
                    this.ReleaseBlockCount();
                }, !m_delegate.GameData.IsInHistroy);
        }

        public void didReceiveDealedCardsLast(ScripCardType.TScripCardNo cardNo) {
            this.RetainBlockCount();
            m_DealCardMachine.InitDealLastCard(cardNo, () => { this.ReleaseBlockCount(); }, !m_delegate.GameData.IsInHistroy);
        }

        /// <summary>
        /// Runs a callback chain: reveal every player's hand, then showBaseCard, then the base card
        /// coroutine's callback. It takes a super block count instead of the default-channel count
        /// used by the other handlers.
        /// </summary>
        void IGameModelSceneBase.didReceivedBalance() {
            this.m_delegate.RetainSuperBlockCount();
            winnerHandCardRoot.SetActive(false);
            StartCoroutine(m_RoomPlayerMgr.ShowAllPlayerHandWeiTiCard(this.getSeatMap(), this.m_delegate.GameData, showBaseCard));      
        }

        void showBaseCard() {
            StartCoroutine(m_GameOverLayer.ShowBaseCard(this.m_delegate.GameData.BaseCardNos, true,
                () => {
                    // Runs only after the base cards have been shown; it re-enables mouse input,
                    // clears the player name map and tells the controller this player's balance is
                    // done.
                    Chest.ChestScene.InstanceScene.ResetMouseEnable(true);
                    Debug.Log("didReceivedBalance");
                    TShareData.Instance.ClearPlayerNameMap();
                    Controller.Instance.OnePlayerBalanceFinish();
                })
                );
        }
        
        void IGameModelSceneBase.didReceivedHitActivePlayer(int seatIndex) {
            TSeatType seatType = this.SeatIndexToSeatType(seatIndex);

            m_RoomPlayerMgr.TurnHitActive(seatType);
        }

        void IGameModelScene.didReceiveWinCard(TWinCard data) {
            // Mouse input is turned off here and turned back on only at the end of the balance
            // chain in showBaseCard.
            Chest.ChestScene.InstanceScene.ResetMouseEnable(false);

            this.RetainBlockCount();
            m_RoomPlayerMgr.GameOver();

            m_GameOverLayer.gameObject.SetActive(true);
            m_GameOverLayer.ShowWinCard(this.SeatIndexToSeatType(data.SeatIndex), data, this.m_delegate.GameData,
                                        () => { this.ReleaseBlockCount(); });
        }

        void IGameModelScene.didReceiveWinPaiXing() {
            this.RetainBlockCount();
            m_RoomPlayerMgr.ShoWinnerPaiXing(getSeatMap(), this.m_delegate.GameData, !this.m_delegate.GameData.IsInHistroy,
                                             () => { this.ReleaseBlockCount(); });
        }
        
        void IGameModelScene.didReceiveWuFuAlarm(TWuFuAlarm data) {
            Debug.Log("didReceiveWuFuAlarm");
            m_RoomPlayerMgr.WuFuAlarm(this.SeatIndexToSeatType(data.SeatIndex));
        }

        void IGameModelScene.didReceiveSeizeCard(TSeizeCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            CardListSprite cardList = m_RoomPlayerMgr[seatType].GetCardRoot;
            // Plays the get-card effect on the seat's card root before the card is dealt into that
            // same list.
            cardList.GetComponent<CardListAddEffect>().ToggleGetCardEffect();

            m_DealCardMachine.DealCard(cardList, data.CardNo, () => { this.ReleaseBlockCount(); },
                                       !m_delegate.GameData.IsInHistroy);
        }

        void IGameModelScene.didReceiveWeiCard(TWeiCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.WeiCard(seatType, data.CardNo, data.IsChouWei,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
            // The room balance animation starts at once beside the wei animation, not after it. It
            // uses this seat's TableHuXi and the game tax, and it takes no block count.
            this.roomBalanceManager.PlayRoomBalance(this.getSeatMap(), this.m_delegate.GameData[data.SeatIndex].TableHuXi, m_delegate.GameData.Tax,
                !m_delegate.GameData.IsInHistroy);
        }

        void IGameModelScene.didReceivePaoCard(TPaoCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.PaoCard(seatType, data.CardNo, data.PaoType,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
            this.roomBalanceManager.PlayRoomBalance(this.getSeatMap(), this.m_delegate.GameData[data.SeatIndex].TableHuXi, m_delegate.GameData.Tax,
                !m_delegate.GameData.IsInHistroy);
        }

        void IGameModelScene.didReceiveTiCard(TTiCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.TiCard(seatType, data.CardNo, data.TiType,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
            this.roomBalanceManager.PlayRoomBalance(this.getSeatMap(), this.m_delegate.GameData[data.SeatIndex].TableHuXi, m_delegate.GameData.Tax,
                !m_delegate.GameData.IsInHistroy);
        }

        void IGameModelScene.didReceiveDaCard(TDaCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.OutCard(seatType, data.CardNo, data.IsHandCard,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
        }

        void IGameModelScene.didReceiveEatCard(TEatCard data) {
            this.RetainBlockCount();
            m_RoomPlayerMgr.EatCard(this.SeatIndexToSeatType(data.SeatIndex), data.CardNo, data.EatTypeTree,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
        }

        void IGameModelScene.didReceiveButtCard(TButtCard data) {
            this.RetainBlockCount();
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            // The direction argument is the giver-to-receiver offset from getOppDirection, or -1
            // when FromSeatIndex is -1.
            m_RoomPlayerMgr.BumpCard(seatType, data.CardNo, getOppDirection(data.FromSeatIndex, data.SeatIndex),
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
            this.roomBalanceManager.PlayRoomBalance(this.getSeatMap(), this.m_delegate.GameData[data.SeatIndex].TableHuXi, m_delegate.GameData.Tax,
                !m_delegate.GameData.IsInHistroy);
        }

        void IGameModelScene.didReceiveDealedCardLastInHand() {
            this.RetainBlockCount();
            CardListSprite lastDealCardList = m_DealCardMachine.LastDealCardList;
            // Takes the first card of the last dealt list, so that list must hold at least one
            // card; the card is detached and then handed to the dealer seat's hand.
            CardSpriteBase card = lastDealCardList.Cards[0];
            lastDealCardList.RemoveCard(card, false);

            m_RoomPlayerMgr.InitHandCardLast(card, m_RoomPlayerMgr.DealerSeat,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });
        }

        public void didReceiveSelectAction(TSelectAction action) {
            // Selections are ignored during history replay, so the operation bar never appears
            // then.
            if (m_delegate.GameData.IsInHistroy)
                return;

            // Remaining time is ActionTimes minus the milliseconds elapsed since the action
            // arrived. For example, 10000 minus 3000 elapsed leaves 7000, which is then divided by
            // TTimeConst.csMsPerSec for the bar. An expired action returns early, leaving
            // m_LastSelectAction unchanged.
            float leftTimes = (float)m_delegate.GameData.BeginPlay.ActionTimes - SysImport.ticksRoundToMilliseconds(DateTime.Now.Ticks - action.ReceiveTimeTicks);
            if (leftTimes <= 0) return;

            m_LastSelectAction = action;
            m_OperationBar.ShowOperation(leftTimes / TTimeConst.csMsPerSec, action.CanEat, action.CanButt, action.CanWin, action.CanCancel);
        }

        void IGameModelScene.DidReceivedKanCard(TKanCard data) {
            Debug.Log("IGameModelScene DidReceivedKanCard");
            this.RetainBlockCount();
            
            m_RoomPlayerMgr.KanCard(SeatIndexToSeatType(data.SeatIndex), data.CardNo,
                !m_delegate.GameData.IsInHistroy, () => { this.ReleaseBlockCount(); });

            this.roomBalanceManager.PlayRoomBalance(this.getSeatMap(), this.m_delegate.GameData[data.SeatIndex].TableHuXi, m_delegate.GameData.Tax,
                !m_delegate.GameData.IsInHistroy);
        }

        //收起
        void IGameModelScene.didReceiveSelectActionCancel(TSelectActionCancel data) {
            // Hides both the operation bar and the eat popup, since either may be open when the
            // cancel arrives.
            m_OperationBar.HideOperationBar();
            m_EatMatchPop.Hide();
        }

        void IGameModelScene.didReceiveTableHuXi(TTableHuXi data) {
        }

        void IGameModelScene.didReceiveBuZhang(TBuZhang data) {
        }

        // 逃跑
        void IGameModelScene.didReceiveRunAway(TRunAway data) {
            // A run-away marks the seat's network status true; didReceiveReturn sets it back to
            // false for the same seat.
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.PlayerNetStatusChange(seatType, true);
        }

        //倒数计时
        void IGameModelScene.didReceiveCountDown(List<TCountDown> data, long receiveTimeTicks) {
            // Only the first entry with a positive CountDown is considered, because of the break.
            // If that entry's time, minus the milliseconds elapsed since receiveTimeTicks, is
            // still positive, that seat's timer starts. Otherwise, or when no entry is positive,
            // the countdown stops. For example, 5000 with 6000 elapsed gives -1000, so it stops.
            bool showEnd = true;
            foreach (TCountDown item in data) {
                if (item.CountDown > 0) {
                    // left time , miliseconds
                    float leftTimes =
                        item.CountDown - SysImport.ticksRoundToMilliseconds(DateTime.Now.Ticks - receiveTimeTicks);
                    if (leftTimes > 0) {
                        m_RoomPlayerMgr.PlayerCountDown(SeatIndexToSeatType(item.SeatIndex), leftTimes / TTimeConst.csMsPerSec);
                        showEnd = false;
                    }
                    break;
                }
            }

            if (showEnd) {
                m_RoomPlayerMgr.CountDown.Stop();
            }
        }

        //玩家回归
        void IGameModelScene.didReceiveReturn(TReturn data) {
            TSeatType seatType = this.SeatIndexToSeatType(data.SeatIndex);
            m_RoomPlayerMgr.PlayerNetStatusChange(seatType,false);
        }

        void IGameModelScene.didReceiveWinNone() {
            // Unlike didReceiveWinCard, no default block count is taken here; the super block
            // count is retained only after every hand has been revealed.
            Chest.ChestScene.InstanceScene.ResetMouseEnable(false);
            StartCoroutine(m_RoomPlayerMgr.ShowAllPlayerHandWeiTiCard(getSeatMap(), m_delegate.GameData, () => {
                this.m_delegate.RetainSuperBlockCount();
                m_GameOverLayer.gameObject.SetActive(true);
                m_GameOverLayer.ShowWinNone();
                m_RoomPlayerMgr.GameOver();
            }));
        }

        /// <summary>
        /// Binds the player manager's user-info lookup to the delegate. Passing null clears
        /// m_delegate but leaves the previous lookup bound.
        /// </summary>
        public void SetGameSceneDelegate(IGameSceneDelegate gameSceneDelegate) {
            m_delegate = gameSceneDelegate;
            if (m_delegate != null) {
                m_RoomPlayerMgr.UserInfoDelegate = m_delegate.GetUserInfo;
            }
        }

        /// <summary>
        /// Eat opens the eat popup with the stored card and eat tree, and keeps the operation bar
        /// visible until OnEatMatchEvent. Bump and Win send their own requests. Any other
        /// operation, including cancel, sends a null-card request. Every choice except Eat hides
        /// both the bar and the popup.
        /// </summary>
        public void OnOperationBarEvent(OperationBar.Operation op) {
            switch (op) {
                case OperationBar.Operation.Eat:
                    m_EatMatchPop.Show(m_LastSelectAction.CardNo, m_LastSelectAction.EatTypeTree);
                    break;
                case OperationBar.Operation.Bump:
                    m_delegate.doButtCard(m_LastSelectAction.CardNo);
                    break;
                case OperationBar.Operation.Win:
                    m_delegate.doWinCard(m_LastSelectAction.CardNo);
                    break;
                default:
                    m_delegate.doNullCard();
                    break;
            }
            if (op != OperationBar.Operation.Eat) {
                m_EatMatchPop.Hide();
                m_OperationBar.HideOperationBar();
            }
        }

        public void OnEatMatchEvent(ScripCardType.TEatType[] eatTypes) {
            // Needs at least three entries; the first three are passed to doEatCard in order,
            // together with the card of the stored selection action.
            m_delegate.doEatCard(m_LastSelectAction.CardNo, eatTypes[0], eatTypes[1], eatTypes[2]);
            m_OperationBar.HideOperationBar();
            m_EatMatchPop.Hide();
        }

        public void OnOutCard(ScripCardType.TScripCardNo cardNo) {
            Debug.Log("request out card : " + cardNo);
            m_delegate.doHitCard(cardNo);
        }

        /// <summary>
        /// Entry i holds the screen seat type of absolute seat i. There are always four entries,
        /// whatever minPlayerCount is.
        /// </summary>
        TSeatType[] getSeatMap() {
            return new TSeatType[] {
                SeatIndexToSeatType(0),
                SeatIndexToSeatType(1),
                SeatIndexToSeatType(2),
                SeatIndexToSeatType(3)
            };
        }

        /// <summary>
        /// Returns -1 without a delegate; otherwise the mapping depends on the local player's
        /// SelfSeatIndex.
        /// </summary>
        int SeatTypeToSeatIndex(TSeatType seat) {
            if (m_delegate == null) return -1;
            return GameImport.getMapSeatIdx(m_delegate.GameData.SelfSeatIndex, seat);
        }

        /// <summary>
        /// Falls back to stBottom without a delegate, so every seat index maps to the bottom seat
        /// in that case.
        /// </summary>
        TSeatType SeatIndexToSeatType(int seatIndex) {
            if (m_delegate == null) return TSeatType.stBottom;
            return GameImport.getSeatTypeBySeatIdx(seatIndex, m_delegate.GameData.SelfSeatIndex);
        }

        /// <summary>
        /// Pairs with RetainBlockCount on the default channel. Each retain in a handler is released
        /// once, in its completion callback.
        /// </summary>
        void ReleaseBlockCount() {
            if (m_delegate != null) {
                m_delegate.ReleaseBlockCount(TChannel.chDefault);
            }
        }

        void RetainBlockCount() {
            if (m_delegate != null) {
                m_delegate.RetainBlockCount(TChannel.chDefault);
            }
        }
    }
}
