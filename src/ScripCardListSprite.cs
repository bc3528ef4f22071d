/*
 * Lays out a row of card groups, each a CardListSprite child, so that equal cards can be stacked
 * inside one group. Groups enter through AddCard at a chosen index or through AddRange, which
 * sorts them through SortUtility using each group's first-card Value and Point. RemoveCard
 * destroys the group. UpdateChildTransform centres the groups horizontally using the first card's
 * size, and UpdateChildrenTransform can also lay out the cards inside each group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardSortUtility;
using UnityEngine;

/// <summary>
/// 扑克牌组（处理同一牌相同牌的情况）．挂在list根节点
/// </summary>
public class ScripCardListSprite : MonoBehaviour
{
    /// <summary>
    /// 移动动画曲线
    /// </summary>
    public AnimationCurve MoveCurve = new AnimationCurve(new []{new Keyframe (0f, 0f), new Keyframe (1f, 1f) });

    /// <summary>
    /// 牌组之间的间距
    /// </summary>
    public Vector3 CardMargin;

    /// <summary>
    /// 牌的缩放大小
    /// </summary>
    public float CardScale;

    /// <summary>
    /// The default of 0 makes the row full, so every add fails until it is raised.
    /// </summary>
    public int MaxCardCount = 0;

    public CardSortUtility.SortType SortType = SortType.None;

    public float CardFlyTime = 0f;

    
    /// <summary>
    /// Set when an animated group move starts and cleared by the completion callback passed to that
    /// move; all moves started here share it.
    /// </summary>
    public bool IsAniming { get; private set; }

    /// <summary>
    /// Group order is layout order: a group's index decides its horizontal slot and depth.
    /// </summary>
    private List<CardListSprite> m_cards = new List<CardListSprite>();

    #region public properly

    public List<CardListSprite> Cards 
    {
        get { return m_cards; }
    }

    public bool IsFull { get { return m_cards.Count >= MaxCardCount; } }

    public int Count { get { return m_cards.Count; } }

    public CardListSprite this[int index]
    {
        get { return m_cards[index]; }
    }
    #endregion

    #region public method

    public bool AddCard(CardListSprite card, int index = 0, bool updatePosition = true)
    {
        // An index equal to Count appends. An index out of range fails with the same log as a full
        // row.
        if (IsFull || index < 0 || index > m_cards.Count)
        {
            Debug.LogError("AddCard Fail! CardList has Full!!!");
            return false;}
        // Keeps the world position while reparenting, so the animated layout moves the group from
        // where it was.
        card.transform.SetParent(transform);
        m_cards.Insert(index, card);
        // Sibling order is taken straight from list order here, whatever CardMargin.z is, and the
        // inserted group is not sorted in.
        for (int i = 0; i < m_cards.Count; i++)
        {
            m_cards[i].transform.SetSiblingIndex(i);
        }
        if (updatePosition)
        {
            // Adding a group animates group positions but leaves the cards inside each group in
            // place.
            UpdateChildrenTransform(true, false);
        }
        return true;
    }

    public void RemoveCard(CardListSprite card, bool updatePosition = true)
    {
        if (m_cards.Remove(card))
        {
            // Removal destroys the group object together with its cards.
            Destroy(card.gameObject);
            if (updatePosition)
            {
                UpdateChildrenTransform(true, false);
            }
        }
        else
        {
            Debug.LogError("RemoveCard Fail! ");
        }
    }

    public void SortCard()
    {
        // None leaves the order unchanged.
        if (SortType == SortType.None)
        {
            return;
        }
        m_cards = SortUtility<CardListSprite>.Sort(m_cards, SortType);
        UpdateSiblingIndex();
    }

    private void UpdateSiblingIndex()
    {
        if (CardMargin.z <= 0f)
        {
            for (var i = 0; i < m_cards.Count; i++)
            {
                m_cards[i].transform.SetSiblingIndex(i);
            }
        }
        else
        {
            for (var i = 0; i < m_cards.Count; i++)
            {
                m_cards[i].transform.SetSiblingIndex(m_cards.Count - i - 1);
            }
        }
    }

    /// <summary>
    /// 清空牌列表
    /// </summary>
    /// <param name="destroyChildren">是否连子对象一起删除</param>
    public void Clear(bool destroyChildren)
    {
        if (destroyChildren)
        {
            // Destroys every child object, not only listed groups.
            foreach (Transform card in transform)
            {
                Destroy(card.gameObject);
            }
        }
        m_cards.Clear();
    }

    public bool AddRange(ICollection<CardListSprite> cards, bool updatePosition = true)
    {
        if (cards.Count + m_cards.Count > MaxCardCount)
        {
            return false;
        }
        foreach (var card in cards)
        {
            m_cards.Add(card);
            card.transform.SetParent(transform);
        }
        SortCard();
        // Overrides the sibling order that SortCard set with plain list order.
        for (var i = 0; i < m_cards.Count; i++)
        {
            m_cards[i].transform.SetSiblingIndex(i);
        }
        if (updatePosition)
        {
            // A batch is placed instantly, without animation.
            UpdateChildrenTransform(false, false);
        }
        return true;
    }
    #endregion

    /// <summary>
    /// 更新子对象的tranform
    /// </summary>
    /// <param name="playAnim">是否播放动画</param>
    /// <param name="childUpdate">子牌列表是否更新位置动画</param>
    public void UpdateChildrenTransform(bool playAnim, bool childUpdate = false)
    {
        for (var i = 0; i < m_cards.Count; i++)
        {
            UpdateChildTransform(i, playAnim);
            // childUpdate also lays out the cards inside each group again, using the same
            // animation flag.
            if (childUpdate)
			{
                m_cards[i].UpdateChildrenTransform(playAnim);
            }
        }
    }

    private void UpdateChildTransform(int index, bool playAnim)
    {
        var card = m_cards[index];
        // A group with no cards has no size to measure, so it is logged and left where it is.
        if (card.CardCount == 0)
        {
            Debug.LogError("error! index: " + index);
            return;
        }
        var cardSize = card.Cards [0].rectTransform.rect;
        // Centred on the group count with the pivot added, then scaled. With 3 groups, pivot x
        // 0.5, margin x 1.2, width 100 and scale 1, the groups land at x -120, 0 and 120; y is the
        // same for all groups.
        var tartgetPosition = CardScale * new Vector3(CardMargin.x * cardSize.width * (index - m_cards.Count / 2f + card.Cards[0].rectTransform.pivot.x),
                                              CardMargin.y * cardSize.height,
                                              index * CardMargin.z);
        if (playAnim)
        {
            IsAniming = true;
            card.transform.localScale = Vector3.one * CardScale;
            card.transform.localRotation = Quaternion.identity;
            StartCoroutine(CoroutineAnimCreator.PositionToTarget(card.transform, CardFlyTime, tartgetPosition, MoveCurve, () =>
            {
                IsAniming = false;
            }));
        }
        else
        {
            card.transform.localPosition = tartgetPosition;
            card.transform.localScale = Vector3.one * CardScale;
            card.transform.localRotation = Quaternion.identity;
        }
    }

    public float CalcIndexPosition(int index, float colWidth)
    {
        // Same x formula without the pivot term and with a width given by the caller. For 4
        // groups, width 100, margin x 1 and scale 1, index 0 gives -200.
        return CardScale * CardMargin.x * colWidth * (index - m_cards.Count / 2f);
    }
}
