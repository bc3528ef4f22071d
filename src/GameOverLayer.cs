/*
 * Plays the end-of-round visuals on one layer object. The no-winner path shows a banner, plays
 * audio, waits GameOverLayerShowTime seconds and then loads the room scene. The win path plays the
 * winner's audio and popup, gathers the winning cards into WinCards with an effect on each, waits,
 * and then moves them to the winner's put-card area before the caller's callback runs.
 * ShowBaseCard fills BaseCards with cards from the deal machine and waits for their flight before
 * its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using ScripCardType;
using GameBase;
using GameModel;
using Framework.Core;

public class GameOverLayer : MonoBehaviour {
    public RoomPlayerManager PlayerManager;
    public DealCardMachine DealCardMachine;
    public GameObject HuangZhuangObject;
    /// <summary>
    /// Indexed by the integer value of TSeatType, so it needs an entry for every seat value that
    /// can win.
    /// </summary>
    public List<GameObject> HuPopList;

    public CardListSprite WinCards;
    public GameObject WinCardEffect;
    public CardListSprite BaseCards;

    /// <summary>
    /// This and the two timings below are in seconds, because they are passed to WaitForSeconds.
    /// </summary>
    public float GameOverLayerShowTime = 2.0f;
    public float ShowWinCardsTimes = 2.0f;
    public float ShowBaseCardsTimes = 2.0f;

    public void ShowWinNone() {
	    HuangZhuangObject.SetActive(true);
        
        StartCoroutine(WinNone());
    }

    IEnumerator WinNone() {
        PlayerManager.PlayActionAudio(TSeatType.stBottom, "HuangPai");
        AudioSourceMgr.instance().playWinNone();

        yield return new WaitForSeconds(GameOverLayerShowTime);

        Controller.Instance.LoadRoomSceneFromBalance();
    }

    public void ShowWinCard(TSeatType winSeatType, TWinCard winCardData, TGameData gameData, Action callBackAction) {
        StartCoroutine(PlayWinCardAnimator(winSeatType, winCardData, gameData, callBackAction));
    }

    /// <summary>
    /// Each card gets its own effect instance parented under it, keeping the effect's local
    /// transform, and is then moved into WinCards without animation.
    /// </summary>
    private void AddWinCardEffect(List<CardSpriteBase> cardSpriteList) {
        foreach (CardSpriteBase cardSprite in cardSpriteList) {
            GameObject effect = Instantiate(WinCardEffect, Vector3.zero, Quaternion.identity) as GameObject;

            effect.transform.SetParent(cardSprite.transform, false);
            WinCards.AddCard(cardSprite, false);
        }
    }

    private void ResetCardSpriteMesh(CardListSprite cls, bool isHalf) {
        foreach (CardSpriteBase cardSprite in cls.Cards) {
            cardSprite.ResetMeshFilter(isHalf);
        }
    }

    /// <summary>
    /// Finds the seat's existing out-card group of cardCount cards for this card number and
    /// restores full meshes, not half ones. It then moves those cards into WinCards and clears the
    /// source list.
    /// </summary>
    private void AddWinCardsFromOut(TSeatType seatType, TScripCardNo cardNo, int cardCount) {
        CardListSprite cls = PlayerManager.FindPaoCardList(seatType, cardNo, cardCount);
        ResetCardSpriteMesh(cls, false);

        AddWinCardEffect(cls.Cards);
        cls.Clear(false);

        WinCards.UpdateChildrenTransform(true);
    }

    private void AddWinCardFromHand(TSeatType seatType, TScripCardNo cardNo, THuType huType) {
        // List.Remove drops only the first match, so one copy of the winning card is taken out of
        // the hand lookup. For example, [a, a, b] with cardNo a becomes [a, b]; the winning card
        // itself comes from the desktop instead.
        List<TScripCardNo> cardList = new List<TScripCardNo>(CardHelper.HuTypeToCardList(cardNo, huType));
        cardList.Remove(cardNo);

        List<CardSpriteBase> cardSpriteList = PlayerManager.FindCardSpritesFromHand(seatType, cardList);
        CardSpriteBase deskCardSprite = PlayerManager.FindAndRemoveDesktopCard();

        cardSpriteList.Add(deskCardSprite);

        AddWinCardEffect(cardSpriteList);
        WinCards.UpdateChildrenTransform(true);
    }

    /// <summary>
    /// When isAnim is false, the callback runs on the coroutine's first step with no wait.
    /// Otherwise each base card takes the next card from the deal machine, set to that card's
    /// value. The coroutine then waits CardFlyTime plus 3 seconds.
    /// </summary>
    public IEnumerator ShowBaseCard(List<TScripCardNo> baseCardNos, bool isAnim, Action callback) {
        
        if (isAnim) {
            WinCards.gameObject.SetActive(false);
			
            AudioSourceMgr.instance().playShowBottomCard();
            
            BaseCards.gameObject.SetActive(true);
            BaseCards.CenterChildren = true;

            foreach (TScripCardNo cardNo in baseCardNos) {
                CardSpriteBase cardSprite = DealCardMachine.GetNextDealCard();
                cardSprite.Value = (int)cardNo;

                BaseCards.AddCard(cardSprite, false);
            }

            BaseCards.UpdateChildrenTransform(true);

            yield return new WaitForSeconds(BaseCards.CardFlyTime + 3.0f);
        }

        if (callback != null)
            callback();
    }

    private void ShowWinCards(TSeatType winSeatType, TWinCard winCardData) {
        
        AudioSourceMgr.instance().playShowWinCard();
        WinCards.gameObject.SetActive(true);

        // Pao and Ti wins take four cards from the seat's out-card area, Butt and Wei take three,
        // and every other hu type is assembled from the hand plus the desktop card.
        switch (winCardData.HuType) {
            case THuType.htPao:
            case THuType.htTi:
                AddWinCardsFromOut(winSeatType, winCardData.CardNo, 4);
                break;
            case THuType.htButt:
            case THuType.htWei:
                AddWinCardsFromOut(winSeatType, winCardData.CardNo, 3);
                break;
            default:
                AddWinCardFromHand(winSeatType, winCardData.CardNo, winCardData.HuType);
                break;
        }
    }

    /// <summary>
    /// The popup stays visible for 2 seconds; it runs as its own coroutine, so it does not delay
    /// the win card sequence.
    /// </summary>
    IEnumerator playHuPop (TSeatType seat) {
        TCharacterBase chr = PlayerManager.UserInfoDelegate(seat);
        AudioSourceMgr.instance().playWinSmile(chr.m_Sex);
        HuPopList[(int)seat].SetActive(true);
        yield return new WaitForSeconds(2.0f);
        HuPopList[(int)seat].SetActive(false);
    }

    string GetWinAudioName(THuaYang huaYang) {
        if (huaYang == THuaYang.None) return "Hu";

        return AudioSourceMgr.TActionType.GetHuaYangActionType(huaYang);
    }

    private IEnumerator PlayWinCardAnimator(TSeatType winSeatType, TWinCard winCardData, TGameData gameData,
                                            Action callBackAction) {
        // Uses "Hu" when the winner's HuaYang is None; otherwise the audio name comes from the
        // HuaYang mapping.
        PlayerManager.PlayActionAudio(winSeatType, GetWinAudioName(gameData[winCardData.SeatIndex].WinHuaYang.HuaYang));
        
        StartCoroutine(playHuPop(winSeatType));

        // Tian hu and none wins skip the card display entirely, but the callback still runs. Other
        // wins wait ShowWinCardsTimes, hide WinCards and then wait until the cards have moved to
        // the winner's root.
        if (winCardData.HuType != THuType.htTianHu && winCardData.HuType != THuType.htNone) {
            ShowWinCards(winSeatType, winCardData);

            yield return new WaitForSeconds(ShowWinCardsTimes);

            WinCards.gameObject.SetActive(false);
            yield return StartCoroutine(PlayerManager.WinCardsToPutCardRoot(WinCards, winSeatType));
        }

        if (callBackAction != null)
            callBackAction();
    }
}
