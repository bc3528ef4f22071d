/*
 * Wraps one selectable card group, a toggle plus its card list, and raises SelectChangedEvent when
 * the toggle turns on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectableCardList : MonoBehaviour
{
    public bool IsSelect { get { return Toggle.isOn; } }
    public CardListSprite CardList;
    public Toggle Toggle;
    [System.Serializable]
    public class SelectChangeEvent : UnityEngine.Events.UnityEvent<SelectableCardList> { }
    public SelectChangeEvent SelectChangedEvent = new SelectChangeEvent();

    public void OnSelectChanged(bool isSelect)
    {
        // Turning off is ignored, so within a toggle group only the newly chosen list reports.
        if (isSelect)
            SelectChangedEvent.Invoke(this);
    }
}
