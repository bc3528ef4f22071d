/*
 * Lays out a list of card sprites under this object and keeps the list, the transform parents and
 * the draw order in step. Cards enter through AddCard, AddRange or InitWithChildren and leave
 * through RemoveCard or Clear. Adding cards, or removing a card that is in the list, re-sorts the
 * list through SortUtility unless SortType is None; that sort also reorders siblings, and the call
 * may then recompute every card's local position. UpdateChildTransform turns a list index into a
 * cell in a grid of LineCapacity columns and either snaps the card there or starts a move
 * coroutine. Value and Point expose the first card, so a whole list can itself be sorted as an
 * ICard.
 */
using System;
using System.Collections.Generic;
using CardSortUtility;
using UnityEngine;

/// <summary>
/// 扑克牌列表.挂在list的根节点
/// </summary>
public class CardListSprite : MonoBehaviour, CardSortUtility.ICard
{
    /// <summary>
    /// 扑克牌之间的间距
    /// </summary>
    public Vector3 CardMargin;

    /// <summary>
    /// 牌的缩放大小
    /// </summary>
    public float CardScale;

    /// <summary>
    /// When true, every layout pass resets each card's local rotation to identity after setting its
    /// position and scale.
    /// </summary>
    public bool AutoRotateChild = true;

    /// <summary>
    /// Capacity: IsFull holds once the count reaches it. AddCard refuses a card when the list is
    /// full, and AddRange refuses a batch that would exceed it. With the default 0, every add
    /// fails.
    /// </summary>
    public int MaxCardCount;

    public int LineCapacity = 20;

    /// <summary>
    /// Selects the centred layout in UpdateChildTransform, which offsets columns by half the total
    /// card count rather than half a row.
    /// </summary>
    public bool CenterChildren;

    /// <summary>
    /// None keeps cards in insertion order and skips sibling reordering.
    /// </summary>
    public CardSortUtility.SortType SortType;

    /// <summary>
    /// Extra vertical gap added per line. Line numbers start at 1, so the first row is already
    /// shifted by one gap.
    /// </summary>
    public float LineSpace;

    /// <summary>
    /// 移动动画曲线
    /// </summary>
    public AnimationCurve MoveCurve = new AnimationCurve (new[] { new Keyframe (0f, 0f), new Keyframe (1f, 1f) });

    /// <summary>
    /// Duration handed to the move coroutine when a layout pass animates.
    /// </summary>
    public float CardFlyTime;

    /// <summary>
    /// List order is layout order: a card's index decides its cell, its depth and its sibling slot.
    /// </summary>
    private List<CardSpriteBase> m_cards = new List<CardSpriteBase> ();

    #region public properly

    /// <summary>
    /// 牌的列表
    /// </summary>
    public List<CardSpriteBase> Cards
    {
        get { return m_cards; }
    }

    public int[] CardsNo
    {
        get
        {
            // Builds a new array of card values in the current list order, so later list changes
            // do not alter a returned array.
            int[] cardsNo = new int[m_cards.Count];
            for (int i = 0; i < m_cards.Count; i++)
            {
                cardsNo [i] = m_cards [i].Value;
            }
            return cardsNo;
        }
    }

    public int CardCount { get { return m_cards.Count; } }

    public bool IsFull { get { return CardCount >= MaxCardCount; } }

    public int Value
    {
        get {
            // An empty list reports 0 for both Value and Point; otherwise the first card, which is
            // the first in sort order once sorted, speaks for the whole list.
            if (m_cards.Count > 0)
            {
                return m_cards [0].Value;
            }
            return 0;
        }
    }

    public int Point
    {
        get {
            if (m_cards.Count > 0)
            {
                return m_cards [0].Point;
            }
            return 0;
        }
    }

    #endregion

    /// <summary>
    /// 将子对象作为列表
    /// </summary>
    public void InitWithChildren()
    {
        // Appends without clearing, sorting or laying out, and it finds cards nested at any depth.
        // Calling it twice lists each child twice.
        m_cards.AddRange(GetComponentsInChildren<CardSpriteBase>());
    }

    #region public method

    /// <summary>
    /// 添加一个牌
    /// </summary>
    /// <param name="card"></param>
    /// <param name="updatePosition"></param>
    public bool AddCard(CardSpriteBase card, bool updatePosition = true)
    {
        // When the list is full, it logs an error and returns false, and the card's parent is left
        // untouched.
        if (IsFull)
        {
            Debug.LogError("AddCard Fail! CardList has Full!!!");
            return false;
        }
        // Keeps the world position while reparenting, so an animated layout moves the card from
        // where it was to its new cell.
        card.transform.SetParent(transform, true);
        m_cards.Add(card);
        // Sorting comes before layout so positions follow the sorted order.
        SortCard();
        if (updatePosition)
        {
            UpdateChildrenTransform(true);
        }
        return true;

    }

    /// <summary>
    /// 移除一个牌
    /// </summary>
    /// <param name="card"></param>
    /// <param name="updatePosition"></param>
    public void RemoveCard(CardSpriteBase card, bool updatePosition = true)
    {
        // Only a card that is actually in the list triggers re-sort and layout. The removed card
        // stays parented here and is not destroyed.
        if (m_cards.Remove(card))
        {
            SortCard();
            if (updatePosition)
            {
                UpdateChildrenTransform(true);
            }
        }
            
        else
        {
            GameBase.TextLog.writeLine(GameBase.TLogType.ltError,"RemoveCard Fail! List: " + gameObject.name + ", Card: " + card.gameObject.name);
        }
    }

    /// <summary>
    /// 移除一些牌
    /// </summary>
    /// <param name="cards"></param>
    /// <param name="updatePosition"></param>
    public void RemoveCard(List<CardSpriteBase> cards, bool updatePosition = true)
    {
        // Each removal re-sorts and, when updatePosition is true, lays out every card again.
        // Passing false and calling UpdateChildrenTransform once afterwards gives a single layout
        // pass.
        foreach (var card in cards)
        {
            RemoveCard(card, updatePosition);
        }
    }

    /// <summary>
    /// 对牌列表进行排序
    /// </summary>
    private void SortCard()
    {
        if (SortType == SortType.None)
        {
            return;
        }
        // The list reference is replaced by the sorted result, then draw order is rebuilt from it.
        m_cards = SortUtility<CardSpriteBase>.Sort(m_cards, SortType);
        UpdateSiblingIndex();
    }

    /// <summary>
    /// 清空牌列表
    /// </summary>
    /// <param name="destroyChildren">是否连子对象一起删除</param>
    public void Clear(bool destroyChildren)
    {
        if (destroyChildren)
        {
            // Destroys every child object, including ones not in the list. Unity destroys them at
            // the end of the frame, so they still exist until then.
            foreach (Transform card in transform)
            {
                Destroy(card.gameObject);
            }
        }
        m_cards.Clear();
    }

    public bool AddRange(ICollection<CardSpriteBase> cards, bool updatePosition = true)
    {
        // All-or-nothing: a batch that would exceed MaxCardCount adds nothing and returns false
        // without logging. With MaxCardCount 60, 50 cards held and 12 offered, nothing is added.
        if (cards.Count + CardCount > MaxCardCount)
        {
            return false;
        }
        foreach (var card in cards)
        {
            m_cards.Add(card);
            card.transform.SetParent(transform, true);
        }
        // Sorts and lays out once for the whole batch instead of once per card.
        SortCard();
        if (updatePosition)
        {
            UpdateChildrenTransform(true);
        }
        return true;
    }

    public CardSpriteBase FindWithValue(int value)
    {
        // Linear search that returns the first card with that value, or null.
        foreach (var card in m_cards)
        {
            if (card.Value == value)
            {
                return card;
            }
        }
        return null;
    }
        
    #endregion

    /// <summary>
    /// 更新子对象渲染层级
    /// </summary>
    private void UpdateSiblingIndex()
    {
        // Sibling order decides UI draw order, with later siblings drawn on top. With CardMargin.z
        // at or below zero, the last card draws on top. With a positive z, the order is reversed
        // so the first card draws on top.
        if (CardMargin.z <= 0f)
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                m_cards [i].transform.SetSiblingIndex(i);
            }
        }
        else
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                m_cards [i].transform.SetSiblingIndex(m_cards.Count - i - 1);
            }
        }
    }

    #region tools method

    public CardSpriteBase GetBottomCardSprite
    {
        get
        {
            // Returns the card that UpdateSiblingIndex places last among siblings: the first card
            // when CardMargin.z is positive, otherwise the last card. Returns null when the list
            // is empty.
            if (m_cards.Count <= 0)
            {
                return null;
            }
            if (CardMargin.z > 0f)
            {
                return m_cards [0];
            }
            return m_cards [m_cards.Count - 1];
        }
    }

    /// <summary>
    /// 更新子对象的tranform
    /// </summary>
    /// <param name="playAnim">是否播放动画</param>
    public void UpdateChildrenTransform(bool playAnim)
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            UpdateChildTransform(i, playAnim);
        }
    }

    public void UpdateChildTransform(int index, bool playAnim)
    {
        CardSpriteBase card = m_cards [index];
        int colIndex = index % LineCapacity;
        int lineIndex = index / LineCapacity + 1;
        Vector3 tartgetPosition;
        if (CenterChildren)
        {
            // Centred layout: the column is offset by half the card count and by the pivot, then
            // the whole vector, including the LineSpace term, is scaled. With 4 cards, pivot x
            // 0.5, margin x 0.3, width 100 and scale 1, the columns land at x -45, -15, 15 and 45.
            tartgetPosition = CardScale * new Vector3(CardMargin.x * card.rectTransform.rect.width * (colIndex - m_cards.Count * 0.5f + card.rectTransform.pivot.x),
                CardMargin.y * card.rectTransform.rect.height * (lineIndex - m_cards.Count * 0.5f + card.rectTransform.pivot.y) + lineIndex * LineSpace,
                index * CardMargin.z);
        }
        else
        {
            // Left-aligned layout: x and z grow with column and index, and y grows with the line
            // number plus LineSpace, which is not scaled here. With scale 1, margin x 0.3 and
            // width 100, column 3 sits at x 90.
            tartgetPosition = new Vector3(CardScale * colIndex * CardMargin.x * card.rectTransform.rect.width,
                lineIndex * (CardScale * CardMargin.y * card.rectTransform.rect.height + LineSpace),
                CardScale * index * CardMargin.z);
        }
        if (playAnim)
        {
            // Scale is applied at once; only the position is animated, by a coroutine run on this
            // component.
            card.transform.localScale = Vector3.one * CardScale;
            StartCoroutine(CoroutineAnimCreator.PositionToTarget(card.transform, CardFlyTime, tartgetPosition, MoveCurve));
        }
        else
        {
            card.transform.localPosition = tartgetPosition;
            card.transform.localScale = Vector3.one * CardScale;
        }
        if (AutoRotateChild)
        {
            card.transform.localRotation = Quaternion.identity;
        }
    }
    #endregion
}
