/*
 * Builds and maintains the player's hand as column lists inside HandCardList, grouped by card
 * Value, and turns card clicks into OutCardEvent. InitHandCard groups the cards, moves single
 * cards into a small group with the same Point, wraps each group in a new list and sorts. Init
 * then hooks click handlers on cards outside locked lists (more than two identical).
 * InsertDealLastCard places one dealt card, while FindAndRemoveCard and OutCard take cards out and
 * tell DragManager before an emptied list is removed. RequestOutCard keeps the last clicked card,
 * so OutCard can remove that exact instance.
 */
using UnityEngine;
using System;
using System.Collections;
using ScripCardType;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;

public class HandCardManager : MonoBehaviour
{
    /// <summary>
    /// Concrete subclass marked Serializable, so the typed event can be serialized and wired in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class TOutCardEvent : UnityEvent<ScripCardType.TScripCardNo> { }



    public TOutCardEvent OutCardEvent;

    public ScripCardListSprite HandCardList;

    public HandCardDragManager DragManager;

    /// <summary>
    /// Set by OnCardClick and cleared by every OutCard call.
    /// </summary>
    public CardSpriteBase RequestOutCard { get; private set; }

    public Button SortButton;

    public float LineSpace = 30f;

    public void Init(IList<CardSpriteBase> cards, bool isAnim)
    {
        InitHandCard(cards, isAnim);
        foreach (var c in HandCardList.Cards)
        {
            if (c.CardCount > 2 && CardHelper.IsListContentAllEqual(c))
            {
                continue;
            }
            foreach (var d in c.Cards)
            {
                d.Click += OnCardClick;
            }
        }
    }

    private void InitHandCard(IList<CardSpriteBase> cards, bool isAnim)
    {
        var cardGroup = new List<List<CardSpriteBase>>();

        // Groups by Value against each group's first card, with groups in order of first
        // appearance. Example: values 5, 7, 5 give [[5, 5], [7]].
        Action<CardSpriteBase> AddNewCard = (CardSpriteBase card)=>
        {
            foreach (var e in cardGroup)
            {
                if (e[0].Value == card.Value)
                {
                    e.Add(card);
                    return;
                }
            }
            var list = new List<CardSpriteBase>();
            list.Add(card);
            cardGroup.Add(list);
        };
        foreach(var c in cards)
        {
            AddNewCard(c);
        }

        // A single-card group moves into the first other group holding one or two cards whose
        // first card shares its Point. This leaves an empty group, which the build loop skips.
        // Example: [[A], [B, B]] with equal Points becomes [[], [B, B, A]]. A group that has grown
        // to three no longer takes singles.
        Action<List<CardSpriteBase>> FixJokers = (List<CardSpriteBase> list)=>
        {
            if(list.Count > 1)
            {
                return;
            }
            var same = list[0];
            for (int j = 0; j < cardGroup.Count; ++j)
            {
                if(cardGroup[j] == list || cardGroup[j].Count == 0 || cardGroup[j].Count > 2)
                {
                    continue;
                }
                if(cardGroup[j][0].Point == same.Point)
                {
                    list.RemoveAt(0);
                    cardGroup[j].Add(same);
                    return;
                }
            }
        };
        foreach(var e in cardGroup)
        {
            FixJokers(e);
        }

        foreach(var e in cardGroup)
        {
            if(e.Count <= 0)
            {
                continue;
            }
            var newList = CardHelper.GenerateNewCardList(HandCardList.transform, 1, LineSpace);
            newList.SortType = CardSortUtility.SortType.CountValueDesc;
            // Each list starts at its first card's position, so its cards lay out from there.
            newList.transform.position = e[0].transform.position;
            newList.CardFlyTime = HandCardList.CardFlyTime;
            var isAdd = newList.AddRange(e, false);
            if(!isAdd)
            {
                Debug.LogError("error ..." + e.Count);
            }
            
            // Lists are appended here, and SortCard then fixes their order.
            HandCardList.AddCard(newList, HandCardList.Cards.Count, false);
        }

        if(isAnim)
        {
            AudioSourceMgr.instance().playSortCard();
        }
        HandCardList.SortCard();
        HandCardList.UpdateChildrenTransform(isAnim, true);

        SortButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The card goes to the first list holding a card of its Value. Failing that, it goes to the
    /// first list of at most two cards with a matching Point, and otherwise to a new list at index
    /// 0. If the found list has three or more cards that are not all equal, the matching-Value
    /// cards are split off with the new card into a new list at index 0. Example: adding 5 to [5,
    /// 5, X] leaves [X] and creates [5, 5, 5].
    /// </summary>
    public void InsertDealLastCard(CardSpriteBase card, bool isAnim, System.Action callback)
    {
        CardListSprite findList = null;
        foreach(var c in HandCardList.Cards)
        {
            if(c.FindWithValue(card.Value) != null)
            {
                findList = c;
                break;
            }
        }
        if (findList == null)
        {
            foreach (var c in HandCardList.Cards)
            {
                if (c.CardCount > 2)
                {
                    continue;
                }
                foreach (var d in c.Cards)
                {
                    if (d.Point == card.Point)
                    {
                        findList = c;
                        break;
                    }
                }
                if (findList != null)
                {
                    break;
                }
            }
        }
        if (findList == null)
        {
            findList = CardHelper.GenerateNewCardList(HandCardList.transform, 1, LineSpace);
            findList.SortType = CardSortUtility.SortType.CountValueDesc;
            findList.transform.position = card.transform.position;
            findList.CardFlyTime = HandCardList.CardFlyTime;
            findList.AddCard(card, false);
            HandCardList.AddCard(findList, 0, false);
        }
        else
        {
            if (findList.CardCount < 3 || CardHelper.IsListContentAllEqual(findList))
            {
                findList.AddCard(card, false);
            }
            else
            {
                var tmplist = new List<CardSpriteBase>();
                tmplist.Add(card);
                for(int k=0; k<findList.Cards.Count; ++k)
                {
                    if(findList.Cards[k].Value == card.Value)
                    {
                        tmplist.Add(findList.Cards[k]);
                        findList.RemoveCard(findList.Cards[k], false);
                        // Stays on the same index, because removing a card shifts the next one
                        // into it.
                        k--;
                    }
                }

                findList.UpdateChildrenTransform(isAnim);

                findList = CardHelper.GenerateNewCardList(HandCardList.transform, 1, LineSpace);
                findList.SortType = CardSortUtility.SortType.CountValueDesc;
                findList.transform.position = card.transform.position;
                findList.CardFlyTime = HandCardList.CardFlyTime;
                findList.AddRange(tmplist, false);

                HandCardList.AddCard(findList, 0, false);
            }
        }
        
        // The new card gets a click handler. If its list has become locked, every card in that
        // list is unhooked.
        card.Click += OnCardClick;

        if(findList.CardCount > 2 && CardHelper.IsListContentAllEqual(findList))
        {
            foreach(var c in findList.Cards)
            {
                c.Click -= OnCardClick;
            }
        }

        findList.UpdateChildrenTransform(isAnim);
        HandCardList.SortCard();
        HandCardList.UpdateChildrenTransform(isAnim, false);

        if(callback != null)
        {
            if(isAnim)
            {
                // The callback waits the fly time plus 0.1 s, so it runs after the card has
                // settled.
                StartCoroutine(CoroutineAnimCreator.DelayAction(findList.CardFlyTime + 0.1f, callback));
            }
            else
            {
                callback();
            }
        }
    }

    /// <summary>
    /// For each value, removes the first card with that Value, scanning lists in order. Values with
    /// no card are skipped, so the result can be shorter than the input. Removed cards lose clicks,
    /// are disabled and reset to white.
    /// </summary>
    public List<CardSpriteBase> FindAndRemoveCard(IEnumerable<int> values)
    {
        var list = new List<CardSpriteBase>();
        foreach(var e in values)
        {
            foreach(var c in HandCardList.Cards)
            {
                var card = c.FindWithValue(e);
                if (card != null)
                {
                    card.Click -= OnCardClick;
                    card.IsCanOperation = false;
                    card.SetColor(Color.white);
                    c.RemoveCard(card, false);
                    if (c.CardCount == 0)
                    {
                        DragManager.CardListWillRemoved(c);
                        HandCardList.RemoveCard(c, false);
                    }
                    list.Add(card);
                    break;
                }
            }
        }
        return list;
    }

    private void OnCardClick(object sender, System.EventArgs e)
    {
        var card = sender as ScripCardSprite;
        RequestOutCard = card;
        OutCardEvent.Invoke((TScripCardNo)card.Value);
    }

    public CardSpriteBase OutCard(TScripCardNo cardNo, bool isAnim)
    {
        CardSpriteBase card = null;
        // Prefers the clicked instance when its Value matches; otherwise any card of that value is
        // taken from the hand.
        if(RequestOutCard != null && RequestOutCard.Value == (int)cardNo)
        {
            card = RequestOutCard;
            foreach (var c in HandCardList.Cards)
            {
                if (c.Cards.Contains(card))
                {
                    card.Click -= OnCardClick;
                    card.IsCanOperation = false;
                    card.SetColor(Color.white);
                    c.RemoveCard(card, false);
                    if (c.CardCount == 0)
                    {
                        DragManager.CardListWillRemoved(c);
                        HandCardList.RemoveCard(c, false);
                    }
                    break;
                }
            }
        }
        else
        {
            card = FindAndRemoveCard(new int[] { (int)cardNo })[0];
        }

        RequestOutCard = null;

        HandCardList.UpdateChildrenTransform(isAnim, true);

        return card;
    }

    /// <summary>
    /// Toggles between ValueAsc and PointAsc. Any other sort type switches to ValueAsc.
    /// </summary>
    public void OnSortButtonClick()
    {
        if (HandCardList.SortType == CardSortUtility.SortType.ValueAsc)
        {
            HandCardList.SortType = CardSortUtility.SortType.PointAsc;
        }
        else
        {
            HandCardList.SortType = CardSortUtility.SortType.ValueAsc;
        }

        HandCardList.SortCard();
        HandCardList.UpdateChildrenTransform(true, false);
        AudioSourceMgr.instance().playSortCard();
    }
}
