/*
 * Drives the card-table view for every seat in a room by mapping each TSeatType to a RoomPlayer in
 * Players and turning game actions into card sprites moving between that player's roots. The
 * actions are playing a card, the meld actions EatCard, BumpCard, WeiCard, KanCard, PaoCard and
 * TiCard, and revealing the winner's hand. Sprites are taken from the bottom seat through
 * HandCardManager, or from the end of another seat's HandCardRoot and relabeled with the real card
 * number. The current desktop card is taken from whichever player's GetCardRoot holds one. Most
 * melds build a new list under PutCardRoot with GetPutCardRoot and run OutCardAnimator, and
 * completion is reported through callbacks that DelayCallback defers only when animating.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using ScripCardType;
using GameModel;
using GameBase;
using System.Linq;

public class RoomPlayerManager : MonoBehaviour {
    /// <summary>
    /// Indexed by (int)TSeatType through the indexer; GetDealCardLayers reads entries 0 to 3, so
    /// four players are expected here.
    /// </summary>
    public RoomPlayer[] Players;
    /// <summary>
    /// One shared countdown that PlayerCountDown reparents under whichever seat is active.
    /// </summary>
    public RoomCountDown CountDown;

    /// <summary>
    /// WeiCardsShower gets hidden meld lists added by WeiCard and KanCard, and removed again when
    /// PaoCard or TiCard reuses them.
    /// </summary>
    public CardListShower WeiCardsShower;

    /// <summary>
    /// OutCardPrefabs is indexed by (int)SwaneeActionType and OutCardEffectParent by (int)seat, so
    /// both lists must follow those enum orders.
    /// </summary>
    public List<GameObject> OutCardPrefabs;
    public List<Transform> OutCardEffectParent;
    /// <summary>
    /// Seconds the action effect stays alive in OutCardAnimator before it is destroyed and the
    /// cards move on.
    /// </summary>
    public float ActionEffectTime;

    /// <summary>
    /// PutCardLineSpace is used for meld lists made by GetPutCardRoot; OutHandCardLineSpace for
    /// lists made by OutHandCard.
    /// </summary>
    public float PutCardLineSpace;
    public float OutHandCardLineSpace;

    /// <summary>
    /// Consumed by SetCardListShowType: a y angle of 180 is the face-up pose for AllShow, AllHide
    /// puts every card at 0, and ShowFirst leaves only the last card in the list at 180.
    /// </summary>
    enum CardShowType {
        AllShow,
        AllHide,
        ShowFirst,
    }

    /// <summary>
    /// Invoked without a null check by PlayActionAudio and by animated OutCard, so it must be
    /// assigned before any animated action.
    /// </summary>
    public Func<TSeatType, TCharacterBase> UserInfoDelegate { get; set; }

    private TSeatType m_Dealer;
    public TSeatType DealerSeat {
        get {
            return m_Dealer;
        }
        // Only turns on the new dealer's flag; flags of earlier dealers stay on until Init hides
        // them all.
        set {
            m_Dealer = value;
            this[m_Dealer].DealerFlag.SetActive(true);
        }
    }

    private TSeatType m_LastOutCardSeat;

    /// <summary>
    /// No range check: the seat value is used directly as the Players index.
    /// </summary>
    public RoomPlayer this[TSeatType seat] {
        get {
            return Players[(int)seat];
        }
    }

    HandCardManager m_HandCardManager;
    /// <summary>
    /// While the backing field is null, each access repeats a GetComponent lookup on the bottom
    /// seat's player.
    /// </summary>
    public HandCardManager HandCardManager {
        get {
            return m_HandCardManager ?? this[TSeatType.stBottom].GetComponent<HandCardManager>();
        }
    }


    /// <summary>
    /// Same fallback as HandCardManager, but searching the bottom player's children.
    /// </summary>
    HandCardDragManager m_HandCardDragManager;
    public HandCardDragManager HandCardDragManager {
        get {
            return m_HandCardDragManager ?? this[TSeatType.stBottom].GetComponentInChildren<HandCardDragManager>();
        }
    }

    /// <summary>
    /// Extra seconds added before the callback of BumpCard, WeiCard and KanCard; for PaoCard and
    /// TiCard it is the whole callback delay.
    /// </summary>
    public float roomBalanceDelayTime = 1;

    /// <summary>
    /// Hides every player object and resets all per-seat flags; GameStart makes the players visible
    /// again.
    /// </summary>
    public void Init() {
        foreach (RoomPlayer player in Players) {
            player.gameObject.SetActive(false);
            player.DealerFlag.SetActive(false);
            player.OfflineFlag.SetActive(false);
            player.TurnHitFlag.SetActive(false);
        }
    }

    /// <summary>
    /// Game-data index i maps to the seat seatMap[i]; seats are revealed one after another, each
    /// waiting for the previous coroutine, and the callback fires after one more frame end.
    /// </summary>
    public IEnumerator ShowAllPlayerHandWeiTiCard(TSeatType[] seatMap, TGameData gameData, Action callback) {
        for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; i++) {
            TSeatType seatType = seatMap[i];
            // The null callback is deliberate: only the outer callback is reported once all seats
            // are done.
            yield return StartCoroutine(ShowHandWeiTiCard(seatType, gameData.HandWeiCard(i).CardNos, null));
        }
        yield return new WaitForEndOfFrame();
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Two passes: first each three-card put list matching a number in weiCards is turned face up,
    /// then every four-card put list. Each flipped list waits 0.03 s, so two matches plus one
    /// four-card list take about 0.09 s plus a frame before the callback.
    /// </summary>
    private IEnumerator ShowHandWeiTiCard(TSeatType seat, TScripCardNo[] weiCards, Action callback) {
        if (weiCards != null && weiCards.Length > 0) {
            foreach (TScripCardNo cardNo in weiCards) {
                // For seats other than the bottom one, FindPaoCardList may claim a three-card list
                // whose first value is 0 and relabel it with cardNo.
                CardListSprite cls = FindPaoCardList(seat, cardNo, 3);
                if (cls != null) {
                    SetCardListShowType(cls, CardShowType.AllShow);
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }
        foreach (CardListSprite cls in this[seat].PutCardRoot.Cards) {
            if (cls.CardCount == 4) {
                SetCardListShowType(cls, CardShowType.AllShow);
                yield return new WaitForSeconds(0.03f);
            }
        }
        yield return new WaitForEndOfFrame();
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Assumes every card is a ScripCardSprite carrying a BumpDirection component, and hides its
    /// marker.
    /// </summary>
    void ClearBumpDirection(CardListSprite cls) {
        foreach (CardSpriteBase card in cls.Cards) {
            BumpDirection bumpDicrection = (card as ScripCardSprite).GetComponent<BumpDirection>();
            bumpDicrection.BumpDirectionObject.gameObject.SetActive(false);
        }
    }

    public WinCardTitle WinCardTitle;
    /// <summary>
    /// Indexed by (int)huaYang - 1, so entry 0 belongs to the enum value 1.
    /// </summary>
    public List<string> HuaYangTitle;

    /// <summary>
    /// Rebuilds the winner's hand under WinnerHandCardRoot. Winning card numbers are removed from
    /// the pai xing first, hidden melds are revealed, and every non-empty put list is flown over.
    /// The remaining valid groups are then pulled from the hand, and the title shows for 3 s before
    /// the callback.
    /// </summary>
    IEnumerator DoShowWinnerPaiXing(TSeatType[] seatMap, TGameData gameData, Action callBack) {
        TWinCard winCard = gameData.WindCard;
        // For htTianHu the winner root is emptied before any group is added.
        if (winCard.HuType == THuType.htTianHu) {
            WinnerHandCardRoot.Clear(true);
        }
        TWinPaiXing winPaiXing = gameData.WinPaiXing;
        TWinCard wincard = gameData.WindCard;
        // Removing the winning cards first keeps their group from being searched for in the hand
        // later.
        winPaiXing.RemoveSinglePaiXing(wincard.WinCardNos);
        TSeatType winnerSeatType = seatMap[gameData.WinSeatIndex];
        yield return StartCoroutine(ShowHandWeiTiCard(winnerSeatType, gameData.HandWeiCard(gameData.WinSeatIndex).CardNos, null));

        // The put lists are emptied one by one but stay in PutCardRoot until the clear after the
        // loop, so the loop bound does not change.
        for (int i = 0; i < this[winnerSeatType].PutCardRoot.Cards.Count; i++) {
            CardListSprite cls = this[winnerSeatType].PutCardRoot[i];

            if (cls.CardCount == 0) continue;
            // Meshes go back to full size before the cards leave the meld area.
            ResetCardSpriteMesh(cls, false);
            ClearBumpDirection(cls);
            TWinPaiXing winPaiXingTemp = gameData.WinPaiXing;
            // Each group already shown as a put list is removed from the pai xing so the hand pass
            // below does not look for it again.
            winPaiXingTemp.RemoveSinglePaiXing(Array.ConvertAll(cls.CardsNo, cardNo => (TScripCardNo)cardNo));
            List<CardSpriteBase> cards = new List<CardSpriteBase>();
            // The sprites are copied out before cls.Clear(false) so they can still be moved after
            // the list is emptied.
            cards.AddRange(cls.Cards);
            cls.Clear(false);

            CardListSprite targetCls = GetPutCardRoot(WinnerHandCardRoot);
            targetCls.AutoRotateChild = true;
            // GetPutCardRoot sets z to 0.1, so the flip makes it -0.1 for lists in the winner
            // area.
            targetCls.CardMargin.z = targetCls.CardMargin.z * -1;
            CardsFlyToTargetArea(cards as List<CardSpriteBase>, targetCls, true);
            WinnerHandCardRoot.UpdateChildrenTransform(true, false);
            yield return new WaitForSeconds(0.15f);
        }
        this[winnerSeatType].PutCardRoot.Clear(false);
        foreach (var singlePaiXing in gameData.WinPaiXing.SinglePaiXing) {
            if (!singlePaiXing.IsValid) continue;
            List<TScripCardNo> cardNos = new List<TScripCardNo>();
            cardNos.AddRange(singlePaiXing.CardNos);

            Debug.Log("TSinglePaiXing :" + singlePaiXing.ToString());
            List<CardSpriteBase> cardSprites = FindCardSpritesFromHand(winnerSeatType, cardNos);
            // A group whose cards cannot be taken from the hand is skipped without creating an
            // empty list.
            if (cardSprites.Count == 0) continue;
            CardListSprite targetCls = GetPutCardRoot(WinnerHandCardRoot);
            targetCls.CardMargin.z = targetCls.CardMargin.z * -1;
            targetCls.AutoRotateChild = true;
            CardsFlyToTargetArea(cardSprites, targetCls, true);
            WinnerHandCardRoot.UpdateChildrenTransform(true, false);
            yield return new WaitForSeconds(0.15f);
        }

        // The hua yang is read from the winning seat's data; the second argument of UpdateHuaYang
        // is true only when there is none.
        THuaYang huaYang = gameData[gameData.WindCard.SeatIndex].WinHuaYang.HuaYang;
        this.WinCardTitle.UpdateHuaYang(GetWinCardTitle(gameData.WindCard, huaYang), (huaYang == THuaYang.hyNull));
        yield return new WaitForSeconds(3f);

        this.WinCardTitle.ResetAnimator();
        if (callBack != null) {
            callBack();
        }
    }

    /// <summary>
    /// With hyNull, one of two fixed titles is chosen by whether FanPaoSeatIndex differs from
    /// SeatIndex; otherwise the title comes from the list, so a hua yang with value 2 reads
    /// HuaYangTitle[1].
    /// </summary>
    private string GetWinCardTitle(TWinCard winCard, THuaYang huaYang) {
        Debug.Log("GetWinCardTitle" + huaYang);
        if (huaYang != THuaYang.hyNull)
            return HuaYangTitle[(int)huaYang - 1];
        else
            return winCard.FanPaoSeatIndex != winCard.SeatIndex ? "胡" : "自摸";
    }

    /// <summary>
    /// Without animation nothing is moved or revealed; only the callback runs.
    /// </summary>
    public void ShoWinnerPaiXing(TSeatType[] seatMap, TGameData gameData, bool isAnim, Action callBack) {
        if (isAnim) {
            StartCoroutine(DoShowWinnerPaiXing(seatMap, gameData, callBack));
        } else {
            if (callBack != null) {
                callBack();
            }
        }
    }

    public void GameStart() {
        foreach (RoomPlayer player in Players) {
            player.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// When the bottom seat is the dealer, the drag setup is left to InitHandCardLast, which runs
    /// it after inserting the extra card.
    /// </summary>
    public void InitHandCard(bool isAnim) {
        HandCardManager.Init(this[TSeatType.stBottom].HandCardRoot.Cards, isAnim);
        if (DealerSeat != TSeatType.stBottom) {
            HandCardDragManager.Init(HandCardManager.HandCardList);
        }
    }

    /// <summary>
    /// The bottom seat inserts through HandCardManager and only then initializes dragging. Other
    /// seats append the card, reset its rotation and reposition just that last child, and the
    /// callback waits CardFlyTime when animating.
    /// </summary>
    public void InitHandCardLast(CardSpriteBase card, TSeatType seatType, bool isAnim, Action callback) {
        if (seatType == TSeatType.stBottom) {
            HandCardManager.InsertDealLastCard(card, isAnim, () => {
                HandCardDragManager.Init(HandCardManager.HandCardList);
                if (callback != null) {
                    callback();
                }
            });
            return;
        } else {
            this[seatType].HandCardRoot.AddCard(card, false);
            card.transform.localRotation = Quaternion.identity;
            this[seatType].HandCardRoot.UpdateChildTransform(this[seatType].HandCardRoot.CardCount - 1, isAnim);
            DelayCallback(callback, isAnim, this[seatType].HandCardRoot.CardFlyTime);
        }
    }

    /// <summary>
    /// Rotates Players so the dealer comes first: with DealerSeat at index 2 the layers are
    /// Players[2], [3], [0], [1].
    /// </summary>
    public CardListSprite[] GetDealCardLayers() {
        CardListSprite[] layers = new CardListSprite[4];
        for (int i = 0; i < layers.Length; i++) {
            layers[i] = Players[((int)DealerSeat + i) % layers.Length].HandCardRoot;
        }
        return layers;
    }


    /// <summary>
    /// A hand card is placed on the seat's GetCardRoot, with sound only when animating and the
    /// callback after CardFlyTime + 0.1 s. A non-hand play instead moves the current desktop card
    /// to OutCardRoot.
    /// </summary>
    public void OutCard(TSeatType seat, TScripCardNo cardNo, bool isHandCard, bool isAnim, Action callback) {
        if (isHandCard) {
            CardSpriteBase cardSprite = null;
            if (seat == TSeatType.stBottom) {
                cardSprite = HandCardManager.OutCard(cardNo, isAnim);

                // Tells the drag manager the sprite has left the hand so it is no longer handled
                // as a hand card.
                HandCardDragManager.CardHasOut(cardSprite);

            } else {
                CardListSprite cls = this[seat].HandCardRoot;
                // Other seats take their last hand sprite and give it the played number.
                cardSprite = cls.Cards.Last();
                cardSprite.Value = (int)cardNo;
                cls.RemoveCard(cardSprite, false);
                cardSprite.transform.localRotation = Quaternion.identity;
            }
			this[seat].GetCardRoot.GetComponent<CardListAddEffect>().ToggleOutCardEffect();
            this[seat].GetCardRoot.AddCard(cardSprite, false);
            // Only child 0 is repositioned; FindAndRemoveDesktopCard likewise takes Cards[0] from
            // this root.
            this[seat].GetCardRoot.UpdateChildTransform(0, isAnim);

            if (isAnim) {
                TCharacterBase charInfo = UserInfoDelegate(seat);
                AudioSourceMgr.instance().playOutCard(charInfo.m_Region.regionID, charInfo.m_Sex, (int)cardNo);
            }
            DelayCallback(callback, isAnim, this[seat].GetCardRoot.CardFlyTime + 0.1f);
        } else {
            StartCoroutine(PlayCardToOutCardRoot(seat, isAnim, callback));
        }
    }

    /// <summary>
    /// When animating, the desktop card stays in place for 0.5 s before moving; the callback then
    /// waits OutCardRoot's fly time plus 0.1 s.
    /// </summary>
    IEnumerator PlayCardToOutCardRoot(TSeatType seat, bool isAnim, Action callback) {
        if (isAnim) {
            yield return new WaitForSeconds(0.5f);
        }
        this[seat].OutCardRoot.AddCard(FindAndRemoveDesktopCard(), false);
        this[seat].OutCardRoot.UpdateChildrenTransform(isAnim);

        DelayCallback(callback, isAnim, this[seat].OutCardRoot.CardFlyTime + 0.1f);
        yield return null;

    }


    /// <summary>
    /// Builds one number list per eat type. The first omits the eaten card, which EatCardAnimation
    /// later adds from the desktop. Later lists remove and re-append it so it comes from the hand
    /// and sits last: a combination 3,4,5 eating 4 becomes 3,5 first and 3,5,4 afterwards.
    /// List.Remove drops only the first match, and eatTypes must have at least one entry.
    /// </summary>
    public void EatCard(TSeatType seat, TScripCardNo cardNo, TEatType[] eatTypes, bool isAnim, Action callback) {
        List<List<TScripCardNo>> eatList = new List<List<TScripCardNo>>();
        List<TScripCardNo> cardList = new List<TScripCardNo>(CardHelper.EatTypeToCardList(cardNo, eatTypes[0]));
        cardList.Remove(cardNo);
        eatList.Add(cardList);
        for (int i = 1; i < eatTypes.Length; i++) {
            cardList = new List<TScripCardNo>(CardHelper.EatTypeToCardList(cardNo, eatTypes[i]));
            cardList.Remove(cardNo);
            cardList.Add(cardNo);
            eatList.Add(cardList);
        }
        StartCoroutine(EatCardAnimation(seat, eatList, isAnim, callback));
    }

    /// <summary>
    /// Lists are animated strictly in order, each waiting for its whole OutCardAnimator run. The
    /// first uses the Chi prefab and audio plus the desktop card, and the later ones use Bi. The
    /// callback runs straight after the last, with no extra delay.
    /// </summary>
    private IEnumerator EatCardAnimation(TSeatType seat, List<List<TScripCardNo>> eatList, bool isAnim, Action callBack) {
        for (int i = 0; i < eatList.Count; i++) {
            List<CardSpriteBase> outCardList = FindCardSpritesFromHand(seat, eatList[i]);

            if (i == 0) {
                outCardList.Add(FindAndRemoveDesktopCard());
            }

            CardListSprite cls = GetPutCardRoot(this[seat].PutCardRoot);
            // Replaces the 0.1 margin from GetPutCardRoot; the other meld methods use the same
            // -0.4.
            cls.CardMargin.z = -0.4f;
            GameObject objPrefab = null;
            if (i == 0) {
                objPrefab = OutCardPrefabs[(int)SwaneeActionType.saChi];
                if (isAnim) PlayActionAudio(seat, "Chi");
            }
            else {
                objPrefab = OutCardPrefabs[(int)SwaneeActionType.saBi];
                if (isAnim) PlayActionAudio(seat, "Bi");
            }
            Action action11 = () => {
                ResetCardSpriteMesh(cls, true);
                SetCardListShowType(cls, CardShowType.AllShow);
            };
            yield return StartCoroutine(OutCardAnimator(seat, objPrefab, outCardList, cls, isAnim, action11));
        }
        if (callBack != null) {
            callBack();
        }

    }


    /// <summary>
    /// Appends a new empty list at the end of cardRoot with fixed margin, no sorting, no auto
    /// rotation and the parent's fly time; callers adjust CardMargin.z afterwards.
    /// </summary>
    private CardListSprite GetPutCardRoot(ScripCardListSprite cardRoot) {
        CardListSprite cardListSprite = CardHelper.GenerateNewCardList(cardRoot.transform, 1, PutCardLineSpace);
        cardListSprite.CardMargin = new Vector3(0, 0.34f, 0.1f);
        cardListSprite.SortType = CardSortUtility.SortType.None;
        cardListSprite.AutoRotateChild = false;
        cardListSprite.CardFlyTime = cardRoot.CardFlyTime;

        cardRoot.AddCard(cardListSprite, cardRoot.Cards.Count, false);
        return cardListSprite;
    }

    /// <summary>
    /// Moves every card of winCards into a new list in the winner area and finishes after that
    /// root's CardFlyTime; the sprites are copied before winCards is cleared.
    /// </summary>
    public IEnumerator WinCardsToPutCardRoot(CardListSprite winCards, TSeatType winSeat) {
        ClearBumpDirection(winCards);;
        List<CardSpriteBase> cardSprites = new List<CardSpriteBase>();
        cardSprites.AddRange(winCards.Cards);
        CardListSprite cls = GetPutCardRoot(WinnerHandCardRoot);
        // Same end value as the sign flip in DoShowWinnerPaiXing: 0.1 becomes -0.1.
        cls.CardMargin.z = -0.1f;
        CardsFlyToTargetArea(cardSprites as List<CardSpriteBase>, cls, true);
        winCards.Clear(false);
        WinnerHandCardRoot.UpdateChildrenTransform(true, false);
        yield return new WaitForSeconds(WinnerHandCardRoot.CardFlyTime);
    }

    /// <summary>
    /// isHalf is true once a meld has landed in the put area and false before its cards are moved
    /// out again.
    /// </summary>
    private void ResetCardSpriteMesh(CardListSprite cls, bool isHalf) {
        foreach (CardSpriteBase card in cls.Cards) {
            card.ResetMeshFilter(isHalf);
        }
    }

    /// <summary>
    /// Only directions 1 to 3 have any effect; other values are ignored. Callers that only hide the
    /// marker pass 1 so the range check passes.
    /// </summary>
    private void SetBumpDirection(CardSpriteBase cardSprite, int oppDirection, bool isActive) {
        Debug.Log("SetBumpDirection:" + oppDirection);
        if (oppDirection > 0 && oppDirection <= 3) {
            BumpDirection bumpDirection = (cardSprite as ScripCardSprite).GetComponent<BumpDirection>();

            bumpDirection.BumpDirectionObject.gameObject.SetActive(isActive);
            if (isActive)
                bumpDirection.ResetOppDirection(oppDirection);
        }
    }

    /// <summary>
    /// Two matching cards from the hand plus the desktop card make the three-card group; when it
    /// lands, the bottom card shows the opponent direction.
    /// </summary>
    public void BumpCard(TSeatType seat, TScripCardNo cardNo, int oppDirection, bool isAnim, Action callback) {
        List<TScripCardNo> bumpList = new List<TScripCardNo>() { cardNo, cardNo };
        List<CardSpriteBase> outCardList = FindCardSpritesFromHand(seat, bumpList);
        outCardList.Add(FindAndRemoveDesktopCard());
        CardListSprite cls = GetPutCardRoot(this[seat].PutCardRoot);
        cls.CardMargin.z = -0.4f;

        if (isAnim) PlayActionAudio(seat, "Peng");
        StartCoroutine(OutCardAnimator(seat, OutCardPrefabs[(int)SwaneeActionType.saPeng], outCardList, cls, isAnim, () => {
            ResetCardSpriteMesh(cls, true);
            SetCardListShowType(cls, CardShowType.AllShow);
            SetBumpDirection(cls.GetBottomCardSprite, oppDirection, true);
            DelayCallback(callback, isAnim, roomBalanceDelayTime + cls.CardFlyTime + 0.1f);
        }));
    }

    /// <summary>
    /// Two cards from the hand plus the desktop card, which is relabeled with cardNo. isChouWei
    /// leaves the last card face up and otherwise all are hidden; only a hidden bottom-seat group
    /// is registered with WeiCardsShower.
    /// </summary>
    public void WeiCard(TSeatType seat, TScripCardNo cardNo, bool isChouWei, bool isAnim, Action callback) {
        List<TScripCardNo> weiList = new List<TScripCardNo>() { cardNo, cardNo };
        List<CardSpriteBase> outCardList = FindCardSpritesFromHand(seat, weiList);
        var c = FindAndRemoveDesktopCard();
        c.Value = (int)cardNo;
        outCardList.Add(c);
        CardListSprite cls = GetPutCardRoot(this[seat].PutCardRoot);
        cls.CardMargin.z = -0.4f;
        if (isAnim) PlayActionAudio(seat, "Wei");
        StartCoroutine(OutCardAnimator(seat, OutCardPrefabs[(int)SwaneeActionType.saWei], outCardList, cls, isAnim, () => {
            ResetCardSpriteMesh(cls, true);
            SetCardListShowType(cls, isChouWei ? CardShowType.ShowFirst : CardShowType.AllHide);
            if (seat == TSeatType.stBottom && !isChouWei) {
                WeiCardsShower.AddTarget(cls);
            }
            DelayCallback(callback, isAnim, roomBalanceDelayTime + cls.CardFlyTime + 0.1f);
        }));
    }

    /// <summary>
    /// Three cards from the hand and none from the desktop; the group is hidden and registered with
    /// WeiCardsShower for any seat.
    /// </summary>
    public void KanCard(TSeatType seat, TScripCardNo cardNo, bool isAnim, Action callback) {
        List<TScripCardNo> kanList = new List<TScripCardNo>() { cardNo, cardNo, cardNo };
        List<CardSpriteBase> outCardList = FindCardSpritesFromHand(seat, kanList);
        CardListSprite cls = GetPutCardRoot(this[seat].PutCardRoot);

        cls.CardMargin.z = -0.4f;

        if (isAnim) PlayActionAudio(seat, "Kan");
        StartCoroutine(OutCardAnimator(seat, OutCardPrefabs[(int)SwaneeActionType.saKan], outCardList, cls, isAnim, () => {
            ResetCardSpriteMesh(cls, true);
            SetCardListShowType(cls, CardShowType.AllHide);
            WeiCardsShower.AddTarget(cls);
            DelayCallback(callback, isAnim, roomBalanceDelayTime + cls.CardFlyTime + 0.1f);
        }));
    }

    /// <summary>
    /// Reuses the seat's existing three-card list instead of creating one, and the result is used
    /// without a null check, so such a list must exist. The list is emptied, taken off
    /// WeiCardsShower, and refilled with its cards plus the desktop card, so four cards end up face
    /// up.
    /// </summary>
    public void PaoCard(TSeatType seat, TScripCardNo cardNo, TPaoType paoType, bool isAnim, Action callback) {
        this[seat].WuFuAlarm.gameObject.SetActive(false);
        List<TScripCardNo> paoList = new List<TScripCardNo>() { cardNo, cardNo, cardNo };
        CardListSprite outCardListSprite = FindPaoCardList(seat, cardNo, 3);
        SetBumpDirection(outCardListSprite.GetBottomCardSprite, 1, false);
        // Full-size meshes while the cards travel, half size again once they return.
        ResetCardSpriteMesh(outCardListSprite, false);

        List<CardSpriteBase> outCardList = new List<CardSpriteBase>();
        outCardList.AddRange(outCardListSprite.Cards);
        outCardListSprite.Clear(false);
        WeiCardsShower.RemoveTarget(outCardListSprite);
        outCardList.Add(FindAndRemoveDesktopCard());

        if (isAnim) PlayActionAudio(seat, "Pao");
        StartCoroutine(OutCardAnimator(seat, OutCardPrefabs[(int)SwaneeActionType.saPao], outCardList, outCardListSprite, isAnim, () => {
            ResetCardSpriteMesh(outCardListSprite, true);
            SetCardListShowType(outCardListSprite, CardShowType.AllShow);
            DelayCallback(callback, isAnim, roomBalanceDelayTime);
        }));
    }

    /// <summary>
    /// ttWei and ttHand3 upgrade an existing three-card list with the desktop card, as PaoCard
    /// does. Other types take four cards from the hand into a new list, because tiList grows to
    /// four entries. Either way only the last card ends face up.
    /// </summary>
    public void TiCard(TSeatType seat, TScripCardNo cardNo, TTiType tiType, bool isAnim, Action callback) {
        this[seat].WuFuAlarm.gameObject.SetActive(false);
        List<TScripCardNo> tiList = new List<TScripCardNo>() { cardNo, cardNo, cardNo };
        CardListSprite outCardListSprite = null;
        List<CardSpriteBase> outCardList = null;

        if (tiType == TTiType.ttWei || tiType == TTiType.ttHand3) {
            outCardListSprite = FindPaoCardList(seat, cardNo, 3);
            SetBumpDirection(outCardListSprite.GetBottomCardSprite, 1, false);
            ResetCardSpriteMesh(outCardListSprite, false);

            outCardList = new List<CardSpriteBase>();
            outCardList.AddRange(outCardListSprite.Cards);
            outCardList.Add(FindAndRemoveDesktopCard());
            outCardListSprite.Clear(false);
            WeiCardsShower.RemoveTarget(outCardListSprite);

        } else {
            outCardListSprite = GetPutCardRoot(this[seat].PutCardRoot);

            outCardListSprite.CardMargin.z = -0.4f;
            tiList.Add(cardNo);
            outCardList = FindCardSpritesFromHand(seat, tiList);
        }
        if (isAnim) PlayActionAudio(seat, "Ti");
        StartCoroutine(OutCardAnimator(seat, OutCardPrefabs[(int)SwaneeActionType.saTi], outCardList, outCardListSprite, isAnim, () => {
            ResetCardSpriteMesh(outCardListSprite, true);
            SetCardListShowType(outCardListSprite, CardShowType.ShowFirst);
            DelayCallback(callback, isAnim, roomBalanceDelayTime);
        }));
    }

    /// <summary>
    /// The alarm stays on until PaoCard or TiCard hides it for that seat.
    /// </summary>
    public void WuFuAlarm(TSeatType seatType) {
        this[seatType].WuFuAlarm.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the sprites to target and lays target out, animating when asked.
    /// </summary>
    public void CardsFlyToTargetArea(List<CardSpriteBase> cardSprites, CardListSprite target, bool isAnim) {
        target.AddRange(cardSprites, false);
        target.UpdateChildrenTransform(isAnim);
    }

    /// <summary>
    /// Without animation the cards move straight to finalTarget and the layouts refresh. With
    /// animation they gather in ActionCardRoot and the effect plays under the seat's parent, then
    /// they move to finalTarget. With a 0.3 s fly time and an ActionEffectTime of 1 s, the callback
    /// comes after about 1.6 s.
    /// </summary>
    public IEnumerator OutCardAnimator(TSeatType seat, GameObject actionEffectPrefab, List<CardSpriteBase> cardSprites, CardListSprite finalTarget, bool isAnim, Action callBackFun) {
        if (!isAnim) {
            CardsFlyToTargetArea(cardSprites, finalTarget, isAnim);
            if (seat == TSeatType.stBottom) {
                // Only the bottom seat's hand needs its layout refreshed after cards leave it.
                HandCardManager.HandCardList.UpdateChildrenTransform(isAnim, true);
            }
            this[seat].PutCardRoot.UpdateChildrenTransform(isAnim, false);
        } else {
            CardsFlyToTargetArea(cardSprites, this[seat].ActionCardRoot, isAnim);
            if (seat == TSeatType.stBottom) {
                HandCardManager.HandCardList.UpdateChildrenTransform(isAnim, true);
            }
            yield return new WaitForSeconds(this[seat].ActionCardRoot.CardFlyTime);
            GameObject effect = (GameObject)Instantiate(actionEffectPrefab, Vector3.zero, Quaternion.identity);
            effect.transform.SetParent(OutCardEffectParent[(int)seat], false);
            OutCardEffect effectSprite = effect.GetComponent<OutCardEffect>();
            effectSprite.PlayEffect();
            yield return new WaitForSeconds(ActionEffectTime);
            Destroy(effect);
            // ActionCardRoot's cards are added to the target before that root is cleared, so the
            // staging area is empty for the next action.
            CardsFlyToTargetArea(this[seat].ActionCardRoot.Cards, finalTarget, isAnim);
            this[seat].ActionCardRoot.Clear(false);
            this[seat].PutCardRoot.UpdateChildrenTransform(isAnim, false);
            yield return new WaitForSeconds(finalTarget.CardFlyTime);
        }
        if (callBackFun != null) {
            callBackFun();
        }
    }

    /// <summary>
    /// An empty list is left untouched. All cards but the last get the chosen angle, and the last
    /// gets 180 for AllShow and ShowFirst and 0 for AllHide, so three cards shown as ShowFirst end
    /// at 0, 0, 180.
    /// </summary>
    private void SetCardListShowType(CardListSprite list, CardShowType showType) {
        if (list.CardCount == 0) return;
        Vector3 euler = new Vector3(0, 180, 0);
        if (showType != CardShowType.AllShow) {
            euler.y = 0;
        }
        int i;
        for (i = 0; i < list.CardCount - 1; i++) {
            list.Cards[i].transform.localEulerAngles = euler;
        }
        if (showType == CardShowType.ShowFirst) {
            euler.y = 180;
        }
        list.Cards[i].transform.localEulerAngles = euler;
    }
    /// <summary>
    /// Takes the numbered cards from the hand, as FindCardSpritesFromHand does, into a new list
    /// appended to PutCardRoot. An optional deskCard goes after them, and the new list is returned.
    /// Unlike GetPutCardRoot, CardMargin is left at the list's own default.
    /// </summary>
    public CardListSprite OutHandCard(TSeatType seat, List<TScripCardNo> cardNos, CardSpriteBase deskCard = null, bool isAnim = false) {
        ScripCardListSprite destArea = this[seat].PutCardRoot;

        List<CardSpriteBase> removeCards = null;
        if (seat == TSeatType.stBottom) {
            removeCards = HandCardManager.FindAndRemoveCard(cardNos.ConvertAll(item => (int)item));
            HandCardDragManager.CardsHasOut(removeCards);
        } else {
            CardListSprite cls = this[seat].HandCardRoot;
            removeCards = new List<CardSpriteBase>();
            foreach (TScripCardNo cardNo in cardNos) {
                CardSpriteBase card = cls.Cards.Last();
                cls.RemoveCard(card, false);
                card.Value = (int)cardNo;
                removeCards.Add(card);

            }
        }

        CardListSprite outCardListSprite = CardHelper.GenerateNewCardList(destArea.transform, 1,
            OutHandCardLineSpace);
        outCardListSprite.SortType = CardSortUtility.SortType.None;
        outCardListSprite.AutoRotateChild = false;
        outCardListSprite.CardFlyTime = destArea.CardFlyTime;
        destArea.AddCard(outCardListSprite, destArea.Cards.Count, false);
        outCardListSprite.AddRange(removeCards, false);
        if (deskCard != null) {
            outCardListSprite.AddCard(deskCard, false);
        }

        outCardListSprite.UpdateChildrenTransform(isAnim);
        return outCardListSprite;
    }
    GameObject m_LastHitActivePlayer;
    /// <summary>
    /// Keeps at most one turn flag on by switching off the previously remembered one first.
    /// </summary>
    public void TurnHitActive(TSeatType seat) {
        if (m_LastHitActivePlayer != null) {
            m_LastHitActivePlayer.SetActive(false);
        }
        m_LastHitActivePlayer = this[seat].TurnHitFlag;
        m_LastHitActivePlayer.SetActive(true);
    }

    /// <summary>
    /// Hides the last turn flag and the shared countdown.
    /// </summary>
    public void GameOver() {
        if (m_LastHitActivePlayer != null) {
            m_LastHitActivePlayer.SetActive(false);
        }
        CountDown.gameObject.SetActive(false);
    }

    public void PlayerCountDown(TSeatType seat, float time) {
        CountDown.transform.SetParent(this[seat].CountDownRoot, false);
        // The second argument tells the countdown whether the bottom seat is the one counting.
        CountDown.StartCountDown(time, seat == TSeatType.stBottom);
    }

    public void PlayerNetStatusChange(TSeatType seat, bool isOffline) {
        this[seat].OfflineFlag.SetActive(isOffline);
    }

    /// <summary>
    /// The first pass wants a list of the given size whose first card already has the number. Other
    /// seats then fall back to the first such list whose first value is 0, relabeling all of its
    /// cards. Returns null when neither is found.
    /// </summary>
    public CardListSprite FindPaoCardList(TSeatType seat, TScripCardNo no, int count) {
        foreach (CardListSprite cardItem in this[seat].PutCardRoot.Cards) {
            if (cardItem.CardCount == count && cardItem.Cards[0].Value == (int)no) {
                return cardItem;
            }
        }

        if (seat != TSeatType.stBottom) {
            foreach (CardListSprite cardItem in this[seat].PutCardRoot.Cards) {
                if (cardItem.CardCount == count && cardItem.Cards[0].Value == 0) {
                    foreach (CardSpriteBase cardSprite in cardItem.Cards) {
                        cardSprite.Value = (int)no;
                    }
                    return cardItem;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Scans players in index order and takes Cards[0] from the first non-empty GetCardRoot; when
    /// none holds a card, an error is logged and null is returned.
    /// </summary>
    public CardSpriteBase FindAndRemoveDesktopCard() {
        CardSpriteBase cardSprite = null;
        foreach (RoomPlayer player in Players) {
            if (player.GetCardRoot.CardCount > 0) {
                cardSprite = player.GetCardRoot.Cards[0];
                player.GetCardRoot.RemoveCard(cardSprite, false);
                break;
            }
        }
        if (cardSprite == null) {
            TextLog.writeLine(TLogType.ltError, "desktop card is null...");
        }
        return cardSprite;
    }
    /// <summary>
    /// Without animation the callback runs at once and the delay is ignored; a null callback does
    /// nothing.
    /// </summary>
    private void DelayCallback(Action callback, bool isAnim, float delaySec) {
        if (callback != null) {
            if (isAnim) {
                StartCoroutine(CoroutineAnimCreator.DelayAction(delaySec, callback));
            } else {
                callback();
            }
        }
    }

    /// <summary>
    /// The action name is passed unchanged with the seat's region and sex to pick the sound.
    /// </summary>
    public void PlayActionAudio(TSeatType seat, string action) {
        TCharacterBase charInfo = UserInfoDelegate(seat);
        Debug.Log("PlayActionAudio:" + charInfo.m_Region.regionID);
        AudioSourceMgr.instance().playAction(charInfo.m_Region.regionID, charInfo.m_Sex, action);
    }

    /// <summary>
    /// The bottom seat removes the matching sprites through HandCardManager and tells the drag
    /// manager. Other seats pop one sprite from the end of the hand per number and relabel it, so
    /// asking for 5,5 turns the last two sprites into 5s.
    /// </summary>
    public List<CardSpriteBase> FindCardSpritesFromHand(TSeatType seatIndex, List<TScripCardNo> cardNos) {
        List<CardSpriteBase> cardSprites = null;

        if (seatIndex == TSeatType.stBottom) {
            cardSprites = HandCardManager.FindAndRemoveCard(cardNos.ConvertAll(item => (int)item));
            HandCardDragManager.CardsHasOut(cardSprites);
        } else {
            CardListSprite cls = this[seatIndex].HandCardRoot;
            cardSprites = new List<CardSpriteBase>();
            foreach (TScripCardNo cardNo in cardNos) {
                CardSpriteBase cardSprite = cls.Cards.Last();
                cls.RemoveCard(cardSprite, false);
                cardSprite.Value = (int)cardNo;
                cardSprites.Add(cardSprite);
            }
        }
        return cardSprites;
    }

    /// <summary>
    /// Target area where DoShowWinnerPaiXing and WinCardsToPutCardRoot lay out the winner's groups.
    /// </summary>
    public ScripCardListSprite WinnerHandCardRoot;
}
