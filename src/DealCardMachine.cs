/*
 * Deals cards from a pile of identical sprites into each player's hand list, with optional fly and
 * rotate animations. InitDealCard fills DealCardList up to its MaxCardCount with fresh copies of
 * DealCardObject. The DealCard coroutine then hands out one card per player per round, giving only
 * the self player's cards real numbers and the rest 0. GetNextDealCard draws each card from the
 * pile and fans out the remainder when the pile shrinks to WarningCount. DealCard and
 * InitDealLastCard deal a single card to a chosen list and remember that list in LastDealCardList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardSortUtility;


public class DealCardMachine : MonoBehaviour
{
    public GameObject DealCardObject;

    public CardListSprite DealCardList;

	public CardListSprite DealCardLast;

    public CardListSprite LastDealCardList { get; private set; }

    private int m_dealCardIndex;

    public float CardDelyTime;

    /// <summary>
    /// The curve is 1 at 90% of the flight and again at the end; InitDealCard gives it to every
    /// hand list.
    /// </summary>
    public AnimationCurve moveCurve = new AnimationCurve(new [] { new Keyframe (0f, 0f), new Keyframe (0.9f, 1f, 135f, 45f), new Keyframe (1f, 1f, 0f, 0f) });

    private IList<ScripCardType.TScripCardNo> m_HandCards;

    private CardListSprite[] m_HandCardLayers;

    private int m_SelfIndex = 0;

    public int WarningCount = 6;

    public float ExpandAngle = 5f;

    public float ExpandLength = 8f;

    private bool m_RunAnim = true;

    public void InitDealCard(CardListSprite[] handCardLayers, int selfIndex, IList<ScripCardType.TScripCardNo> cards, System.Action callback, bool anim)
    {
        m_HandCards = cards;
        m_RunAnim = anim;
        m_HandCardLayers = handCardLayers;
        m_SelfIndex = selfIndex;
        foreach (var cardLayer in m_HandCardLayers)
        {
            cardLayer.MoveCurve = moveCurve;
        }
        // Destroys the previous pile before building a new one, so each call starts from a full
        // pile.
        DealCardList.Clear(true);
        // The pile must hold enough cards for every round, because drawing from an empty pile
        // indexes past the list. For example, 3 hand lists with 20 cards each need at least 60
        // cards, plus one more for a last card.
        var cardSprites = new CardSpriteBase[DealCardList.MaxCardCount];
        for (var i = 0; i < cardSprites.Length; i++)
        {
            cardSprites[i] = InstantiateCard(DealCardList.transform, 0);
        }
        DealCardList.AddRange(cardSprites);
        
        // Drawing always reads this index; each removal shifts the pile forward, so index 0 holds
        // the next card every time.
        m_dealCardIndex = 0;
        StartCoroutine(DealCard(callback));
    }

    public void InitDealLastCard(ScripCardType.TScripCardNo cardNo, System.Action callback, bool anim)
    {
        DealCard(DealCardLast, cardNo, callback, anim);
    }

    public void DealCard(CardListSprite dealCardLayer, ScripCardType.TScripCardNo cardNo, System.Action callback, bool anim)
    {
        LastDealCardList = dealCardLayer;
        var dealCard = GetNextDealCard();
        dealCard.Value = (int) cardNo;
        // The card is added without layout, then the whole target list is laid out so existing
        // cards can shift to make room.
        dealCardLayer.AddCard(dealCard, false);
        dealCardLayer.UpdateChildrenTransform(anim);
        if (anim)
        {
            AudioSourceMgr.instance().playGetCard();
            // With animation, the callback runs from the rotation coroutine; without it, the card
            // is straightened and the callback runs at once.
            StartCoroutine(CoroutineAnimCreator.RotationToTarget(dealCard.transform, dealCardLayer.CardFlyTime, Vector3.zero, null, callback));
        }
        else 
        {
            dealCard.transform.localRotation = Quaternion.identity;
            if (null != callback)
            {
                callback();
            }
        }


    }

    private IEnumerator DealCard(System.Action callback)
    {
        
        int cardIndex = 0;
        while (cardIndex < m_HandCards.Count)
        {
            int playerIndex = 0;
            while (playerIndex < m_HandCardLayers.Length)
            {
                int cardNo = 0;
                // Other players' cards keep number 0.
                if (playerIndex == m_SelfIndex)
                {
					cardNo = (int)m_HandCards[cardIndex];
                }
                var dealCards = GetNextDealCard();
                dealCards.Value = cardNo;
                dealCards.transform.SetParent(m_HandCardLayers[playerIndex].transform);
                m_HandCardLayers[playerIndex].AddCard(dealCards, false);
                // Lays out only slot cardIndex, which is where the new card sits when the hand
                // list starts empty and keeps append order.
                m_HandCardLayers[playerIndex].UpdateChildTransform(cardIndex, m_RunAnim);
                if (m_RunAnim)
                {
                    StartCoroutine(CoroutineAnimCreator.RotationToTarget(dealCards.transform, m_HandCardLayers[playerIndex].CardFlyTime * 0.4f, Vector3.zero));
                    if (playerIndex == m_SelfIndex)
                    {
                        AudioSourceMgr.instance().playDealCard();
                    }
                    // Pauses after every dealt card, not only between rounds, so an animated deal
                    // takes about rounds × players × CardDelyTime.
                    yield return new WaitForSeconds(CardDelyTime);
                }
                else 
                {
                    dealCards.transform.localRotation = Quaternion.identity;
                }
                playerIndex++;
            }
            cardIndex++;
        }
        if (m_RunAnim)
        {
            // Waits one more flight time of the first hand list so the last card lands before the
            // callback.
            yield return new WaitForSeconds(m_HandCardLayers[0].CardFlyTime);
        }
        if (null != callback)
        {
            callback();
        }
    }

    private CardSpriteBase InstantiateCard(Transform parent, int cardNo)
    {
        var obj = Instantiate(DealCardObject) as GameObject;
        obj.transform.SetParent(parent);
        obj.transform.localScale = Vector3.one;
        // New cards start at the template's world position, which is where they fly from.
        obj.transform.position = DealCardObject.transform.position;
        obj.transform.localRotation = Quaternion.identity;
        var card = obj.GetComponent<CardSpriteBase>();
        card.Value = cardNo;
        return card;
    }

    public CardSpriteBase GetNextDealCard()
    {
        var card = DealCardList.Cards[m_dealCardIndex];
        DealCardList.RemoveCard(card, false);
        // Fires only when the count equals WarningCount exactly, so the fan is laid out once, when
        // the pile shrinks to that size.
        if (DealCardList.CardCount == WarningCount)
        {
            ExpandCard();
        }
        return card;
    }

    private void ExpandCard()
    {
        var count = DealCardList.CardCount;
        for (var i = 0; i < count; i++)
        {
            // Centres indices around zero: with 6 cards they run from -2.5 to 2.5, giving x
            // offsets 20, 12, 4, -4, -12 and -20 with ExpandLength 8. Each later card sits 0.1
            // lower in z, and its tilt of index × ExpandAngle is added to its current rotation.
            var index = i - (count - 1) / 2f;
            DealCardList.Cards[i].rectTransform.anchoredPosition3D = new Vector3(-index * ExpandLength, 0f, i * -0.1f);
            DealCardList.Cards[i].transform.Rotate(-Vector3.back, index * ExpandAngle, Space.Self);
        }
    }
}
