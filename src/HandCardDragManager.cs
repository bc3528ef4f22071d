/*
 * Lets the player drag one card out of its column list in the hand and drop it into another list,
 * or insert it as a new one-card list between lists. Init subscribes OnDragCard to the Drag event
 * of each card, except cards in locked lists (more than two cards with identical content), which
 * are tinted instead. While dragging, updatePos moves the card by the clamped pointer delta, and
 * PointerInCardListIndex turns the pointer's x into a target index and insert flag that drive
 * highlight colours and the insert marker. On Stop the card is moved, its emptied origin list is
 * dropped, and StopDrag resets the shared drag fields, which removals from the hand also trigger.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using ScripCardType;

public class HandCardDragManager : MonoBehaviour {

    public RectTransform DragAreaTransform;

    /// <summary>
    /// World-space drag bounds. Start overwrites any inspector value with the corners of
    /// DragAreaTransform's rect, and updatePos clamps each pointer axis between them.
    /// </summary>
    public Vector3 DragBoundsLeftTop;
    public Vector3 DragBoundsBottomRight;
    /// <summary>
    /// Fraction of a list's width at each edge that counts as an insert zone: 0.25 makes the outer
    /// quarter on each side insert and the middle half merge.
    /// </summary>
    public float DragInsertScale = 0.25f;

    public Color CanNotDragColor;
    public Color DragTargetColor;

    public GameObject CardDragEffect;
    public GameObject CardInsertFlag;

    /// <summary>
    /// Spacing handed to CardHelper.GenerateNewCardList when a drop creates a new list.
    /// </summary>
    public float LineScope;

    private ScripCardListSprite m_HandCardList;

    void Start()
    {
        DragBoundsLeftTop = DragAreaTransform.TransformPoint(DragAreaTransform.rect.xMin, DragAreaTransform.rect.yMin, 0f);
        DragBoundsBottomRight = DragAreaTransform.TransformPoint(DragAreaTransform.rect.xMax, DragAreaTransform.rect.yMax, 0f);
    }

    public void Init(ScripCardListSprite handCardList)
    {
        m_HandCardList = handCardList;

        foreach (var c in m_HandCardList.Cards)
        {
            // Locked lists get CanNotDragColor and no drag handler. OnDragCard and
            // ResetTargetColor use the same test.
            if (c.CardCount > 2 && CardHelper.IsListContentAllEqual(c))
            {
                SetListColor(c, CanNotDragColor);
                continue;
            }
            foreach (var d in c.Cards)
            {
                d.Drag += OnDragCard;
            }
        }
    }

    /// <summary>
    /// Cancels a drag in progress before the hand list shrinks, because m_targetIndex indexes into
    /// m_HandCardList.Cards.
    /// </summary>
    public void CardListWillRemoved(CardListSprite cls)
    {
        if (m_dragingCard != null)
        {
            StopDrag();
        }
    }

    /// <summary>
    /// Unhooks cards that leave the hand and cancels any drag in progress.
    /// </summary>
    public void CardsHasOut(IEnumerable<CardSpriteBase> cards)
    {
        foreach (var c in cards)
        {
            c.Drag -= OnDragCard;
        }
        if (m_dragingCard != null)
        {
            StopDrag();
        }
    }

    public void CardHasOut(CardSpriteBase card)
    {
        card.Drag -= OnDragCard;
        if (m_dragingCard != null)
        {
            StopDrag();
        }
    }

    private void OnDragCard(object sender, CardSpriteBase.DragEventArgs e)
    {
        // While the hand animates, even Start is ignored, so m_dragingCard stays null and the
        // Draging and Stop events that follow also return early.
        if (m_HandCardList.IsAniming)
        {
            return;
        }
        var card = sender as CardSpriteBase;
        if (card == null)
        {
            return;
        }

        if (e.Type == CardSpriteBase.DragType.Start)
        {
            StartDrag(card);

            // The press point in world space. updatePos moves the card by the current pointer
            // minus this point.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(DragAreaTransform, e.EventData.pressPosition, e.EventData.pressEventCamera, out startPointerPos);
        }
        else if (e.Type == CardSpriteBase.DragType.Draging)
        {
            if (m_dragingCard == null)
            {
                return;
            }
            updatePos(card, e.EventData);
        }
        else if (e.Type == CardSpriteBase.DragType.Stop)
        {
            if (m_dragingCard == null)
            {
                return;
            }
            
            updatePos(card, e.EventData);

            CardListSprite originList = null;
            foreach (var d in m_HandCardList.Cards)
            {
                if (d.Cards.Contains(card))
                {
                    originList = d;
                    break;
                }
            }

            // A merge drop snaps back when the target is the card's own list, a full list or a
            // locked list. m_targetIndex comes from the last updatePos. A pointer past every list
            // yields an insert, so it never reaches this test.
            if (m_isInsert == false)
            {
                var targetList = m_HandCardList.Cards[m_targetIndex];
                if (originList == targetList || targetList.IsFull || (targetList.CardCount > 2 && CardHelper.IsListContentAllEqual(targetList)))
                {
                    originList.UpdateChildrenTransform(true);
                    StopDrag();
                    return;
                }
            }

            if (m_isInsert == false)
            {
                var addedList = m_HandCardList.Cards[m_targetIndex];
                // If this card makes the list locked, all of its cards lose the drag handler.
                addedList.AddCard(card, true);
                if (addedList.CardCount > 2 && CardHelper.IsListContentAllEqual(addedList))
                {
                    foreach (var d in addedList.Cards)
                    {
                        d.Drag -= OnDragCard;
                    }
                }
            }
            else
            {
                InsertNewCardList(m_targetIndex, card);
            }

            // The card leaves its origin only after it has been placed.
            originList.RemoveCard(card, false);
            
            // StopDrag runs before the origin list may be removed, so ResetTargetColor still
            // restores the list that m_targetIndex pointed to in the unshrunk list.
            StopDrag();
            if (originList.CardCount == 0)
            {
                m_HandCardList.RemoveCard(originList, false);
            }
            else
            {
                originList.UpdateChildrenTransform(true);
            }
            m_HandCardList.UpdateChildrenTransform(true, false);
        }
    }

    /// <summary>
    /// Creates a one-card list at hand position index. It starts at the card's drop position, so
    /// the card moves on from where it was released.
    /// </summary>
    private void InsertNewCardList(int index, CardSpriteBase card)
    {
        var newList = CardHelper.GenerateNewCardList(m_HandCardList.transform, 1, LineScope);
        var isSucc = m_HandCardList.AddCard(newList, index, false);
        newList.transform.position = card.transform.position;
        newList.AddCard(card, true);
        newList.SortType = CardSortUtility.SortType.CountValueDesc;
    }

    /// <summary>
    /// Returns the first list, in hand order, whose right edge is not left of pointer.x. Width is
    /// CardScale × card width × ((count − 1) × CardMargin.x + 1), centred on the list's origin.
    /// Example: scale 1, width 100, three cards, margin 0.5 gives 200, and with DragInsertScale
    /// 0.25 the outer 50 on the right gives Offset 1, the outer 50 on the left gives −1, and the
    /// middle gives 0. A pointer past all lists gives Offset 1 on the last index, which means
    /// insert at the end.
    /// </summary>
    private DragCoord PointerInCardListIndex(Vector2 pointer)
    {
        var coord = new DragCoord();
        for(int i=0; i<m_HandCardList.Cards.Count; ++i)
        {
            coord.OriginalIndex = i;

            var cardList = m_HandCardList.Cards[i];
            // Each list must hold at least one card, because Cards[0] supplies the width.
            var listWidth = cardList.CardScale * cardList.Cards[0].rectTransform.rect.width * ((cardList.CardCount - 1) * cardList.CardMargin.x + 1);

            var rightPos = cardList.transform.TransformPoint(listWidth / 2f, 0f, 0f).x;
            if(pointer.x > rightPos)
            {
                continue;
            }

            var leftPos = cardList.transform.TransformPoint(-listWidth / 2f, 0f, 0f).x;
            var offSetPos = (rightPos - leftPos)*DragInsertScale;
            if(pointer.x > (rightPos - offSetPos))
            {
                coord.Offset = 1;
            }
            else if(pointer.x > (leftPos + offSetPos))
            {
                coord.Offset = 0;
            }
            else
            {
                coord.Offset = -1;
            }
            return coord;
        }
        coord.Offset = 1;
        return coord;
    }

    private void updatePos(CardSpriteBase card, PointerEventData data)
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(DragAreaTransform, data.position, data.pressEventCamera, out curPointerPos);

        curPointerPos.x = Mathf.Clamp(curPointerPos.x, DragBoundsLeftTop.x, DragBoundsBottomRight.x);
        curPointerPos.y = Mathf.Clamp(curPointerPos.y, DragBoundsLeftTop.y, DragBoundsBottomRight.y);
        // startCardPos already carries the z shift from StartDrag, so the card keeps that depth
        // while following the pointer.
        card.transform.position = startCardPos + curPointerPos - startPointerPos;
        CardDragEffect.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, CardDragEffect.transform.position.z);

        var dragCoord = PointerInCardListIndex(curPointerPos);
        var newIndex = dragCoord.CalcIndex;
        var isInsert = dragCoord.IsInsert;

        // Colours change only when the target or the insert flag changes. The old target is
        // restored and a new merge target is highlighted. The dragged card is forced back to
        // white, since it is tinted too when the target is its own list.
        if(newIndex != m_targetIndex)
        {
            ResetTargetColor();
            m_targetIndex = newIndex;
            if (isInsert == false && m_targetIndex > -1 && m_targetIndex < m_HandCardList.Cards.Count)
            {
                SetListColor(m_HandCardList.Cards[m_targetIndex], DragTargetColor);
                m_dragingCard.SetColor(Color.white);
            }

            Debug.Log("drag target:" + m_targetIndex + ", is insert: " + isInsert);
        }
        else if(isInsert != m_isInsert)
        {
            if (isInsert == true)
            {
                ResetTargetColor();
            }
            else if(m_targetIndex > -1 && m_targetIndex < m_HandCardList.Cards.Count)
            {
                SetListColor(m_HandCardList.Cards[m_targetIndex], DragTargetColor);
                m_dragingCard.SetColor(Color.white);
            }
        }
        m_isInsert = isInsert;

        if(m_isInsert)
        {
            // The marker sits at the x of the insert slot, at fixed local offsets in the hand
            // list's space.
            var posX = m_HandCardList.CalcIndexPosition(m_targetIndex, card.rectTransform.rect.width);
            CardInsertFlag.transform.position = m_HandCardList.transform.TransformPoint(posX, 140, -10);
        }

        CardInsertFlag.SetActive(m_isInsert);
    }

    private CardSpriteBase m_dragingCard;
    private int m_sourceIndex;
    /// <summary>
    /// −1 means no target. ResetTargetColor ignores any index outside the Cards range.
    /// </summary>
    private int m_targetIndex = -1;
    private bool m_isInsert;

    /// <summary>
    /// The card moves 0.1 along z and the drag effect 0.1 further, so each stays at a separate
    /// depth from the resting cards.
    /// </summary>
    private void StartDrag(CardSpriteBase card)
    {
        m_dragingCard = card;
        startCardPos = card.transform.position;
        startCardPos.z -= 0.1f;
        CardDragEffect.transform.position = new Vector3(startCardPos.x, startCardPos.y, startCardPos.z - 0.1f);
        CardDragEffect.SetActive(true);
    }

    private void StopDrag()
    {
        ResetTargetColor();
        m_dragingCard = null;
        m_targetIndex = -1;
        m_isInsert = false;
        CardDragEffect.SetActive(false);
        CardInsertFlag.SetActive(false);

        Debug.Log("StopDrag....");
    }

    private void ResetTargetColor()
    {
        if (m_targetIndex > -1 && m_targetIndex < m_HandCardList.Cards.Count)
        {
            // A list goes back to white unless it is locked, in which case it gets
            // CanNotDragColor.
            bool isCanDrag = (m_HandCardList.Cards[m_targetIndex].CardCount < 3 || !CardHelper.IsListContentAllEqual(m_HandCardList.Cards[m_targetIndex]));
            SetListColor(m_HandCardList.Cards[m_targetIndex], isCanDrag ? Color.white : CanNotDragColor);
        }
    }

    private void SetListColor(CardListSprite list, Color color)
    {
        foreach (var c in list.Cards)
        {
            {
                c.SetColor(color);
            }
        }
    }

    private Vector3 startCardPos;
    private Vector3 startPointerPos;
    private Vector3 curPointerPos;

    /// <summary>
    /// Offset −1 inserts before OriginalIndex, taking its index; 1 inserts after it, at
    /// OriginalIndex + 1; 0 merges into it. For example, OriginalIndex 2 with Offset 1 gives
    /// CalcIndex 3.
    /// </summary>
    struct DragCoord
    {
        public int OriginalIndex;
        public int Offset;
        
        public bool IsInsert
        {
            get
            {
                return Offset != 0;
            }
        }

        public int CalcIndex
        {
            get
            {
                return Offset > 0 ? OriginalIndex + Offset : OriginalIndex;
            }
        }
    }
}
