/*
 * Base for a card graphic that carries a card number, a selection offset and an operation flag,
 * and turns pointer input into Click and Drag events. Clicks and the three drag phases are
 * forwarded only while IsCanOperation is set and only for the left button; drag phases reach the
 * Drag event through OnDragEvent. Subclasses supply ResetCardNo, which refreshes the visuals when
 * Value changes, and Point. Value and Point let lists sort cards as ICard.
 */
using System;
using UnityEngine;
using CardSortUtility;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class CardSpriteBase : Graphic, ICanvasRaycastFilter, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, CardSortUtility.ICard
{
    public enum DragType
    {
        Start,
        Draging,
        Stop,
    }

    [SerializeField]
    protected GameObject m_CardObj;

    /// <summary>
    /// Local offset added when the card becomes selected and subtracted when it is deselected.
    /// </summary>
    [SerializeField]
    private Vector3 m_SelectedLocalOffset;

    protected bool m_IsSelected;

    protected int m_CardNo;

    [SerializeField]
    protected bool m_IsCanOperation;

    public class DragEventArgs : EventArgs
    {
        public DragEventArgs(DragType type, PointerEventData data)
        {
            Type = type;
            EventData = data;
        }

        public DragType Type { get; private set; }

        public PointerEventData EventData { get; private set; }
    }

    public event EventHandler Click;

    public event EventHandler<DragEventArgs> Drag;

    public virtual void SetColor(Color color)
    {
        // The materials property yields this renderer's own material instances, so the tint does
        // not spread to other cards sharing the material. m_CardObj must be assigned.
        foreach (var mat in m_CardObj.renderer.materials)
        {
            mat.color = color;
        }
    }

    public bool IsSelected
    {
        get
        { 
            return m_IsSelected;
        }
        set
        {
            // Toggling only on a real change keeps the offset from being applied twice. The offset
            // is relative, so any layout pass that sets localPosition directly, as CardListSprite
            // does, replaces it while the flag stays set.
            if (m_IsSelected != value)
            {
                m_IsSelected = value;
                if (m_IsSelected)
                {
                    transform.localPosition += m_SelectedLocalOffset;
                }
                else
                {
                    transform.localPosition -= m_SelectedLocalOffset;
                }
            }
        }
    }

    /// <summary>
    /// The base ignores isHalf and only refreshes the card visuals.
    /// </summary>
    public virtual void ResetMeshFilter(bool isHalf)
    {
        ResetCardNo();
    }

    public bool IsCanOperation
    {
        get
        {
            return m_IsCanOperation;
        }
        set
        { 
            if (m_IsCanOperation != value)
            {
                m_IsCanOperation = value;
            } 
        }
    }

    protected abstract void ResetCardNo();

    public abstract int Point { get; }

    public int Value
    {
        get
        {
            return m_CardNo; 
        }
        set
        {
            // Refreshes when the number changes, and also while m_CardObj is still null, so
            // assigning the current number can still force a refresh.
            if (m_CardNo != value || m_CardObj == null)
            {
                m_CardNo = value;
                ResetCardNo();
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_IsCanOperation)
        {
            // Right and middle clicks are ignored, and Click carries no data besides the sender.
            if (eventData.button == PointerEventData.InputButton.Left && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }


    /// <summary>
    /// Public so that code outside the pointer callbacks can raise Drag as well.
    /// </summary>
    public void OnDragEvent(DragEventArgs eventArgs)
    {
        if (Drag != null)
        {
            Drag(this, eventArgs);
        }
    }

    /// <summary>
    /// Every point inside the graphic counts as a hit.
    /// </summary>
    public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return true;
    }

    /// <summary>
    /// The pointer up and down handlers are empty so the interfaces are satisfied; subclasses
    /// override them.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData eventData)
    {

    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {

    }

    #region IDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsCanOperation)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnDragEvent(new DragEventArgs(DragType.Start, eventData));
                // Marks the press as a drag so the event system does not also send a click when it
                // is released.
                eventData.eligibleForClick = false;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (IsCanOperation)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnDragEvent(new DragEventArgs(DragType.Stop, eventData));
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsCanOperation)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnDragEvent(new DragEventArgs(DragType.Draging, eventData));
            }
        }
    }

    #endregion
}
