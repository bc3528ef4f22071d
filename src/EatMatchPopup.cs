/*
 * Shows a popup of candidate card groups and reports which one the player picks. UpdateView
 * rebuilds one SelectableCardList per group from two prefabs and puts them under a shared
 * ToggleGroup, so only one group stays on. It also subscribes to each list's selection event.
 * OnCardListSelectChanged records the pick in Selection and raises SelectChangedEvent with the
 * group's position. Show and Hide switch the object and an optional Animator bool, and Hide, like
 * each UpdateView, first destroys the old groups and resets Selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Scrip;

/// <summary>
/// 吃个对子的弹窗，让用户选择吃绿中那个面子牌
/// </summary>
public class EatMatchPopup : MonoBehaviour
{
    [System.Serializable]
    public class SelectChangeEvent : UnityEngine.Events.UnityEvent<EatMatchPopup, int> { }
    /// <summary>
    /// Listeners receive this popup and the zero-based index of the chosen group, in the order
    /// UpdateView received the groups.
    /// </summary>
    public SelectChangeEvent SelectChangedEvent;

    /// <summary>
    /// 单张牌的Prefab
    /// </summary>
    [SerializeField]
    private ScripCardSprite CardPrefab;
    /// <summary>
    /// 一组牌的Prefab，Prefab中有个复选框
    /// </summary>
    [SerializeField]
    private SelectableCardList CardListPrefab;
    /// <summary>
    /// 用来排版
    /// </summary>
    [SerializeField]
    private ToggleGroup ListGroup;

    private Animator m_Animator;
    private Animator Animator
    {
        get
        {
            // Falls back to a component lookup whenever the field holds no Animator.
            return m_Animator ?? GetComponent<Animator>();
        }
    }
    /// <summary>
    /// 玩家选中的牌
    /// </summary>
    public SelectableCardList Selection { get; private set; }
    /// <summary>
    /// 窗口是否显示
    /// </summary>
    public bool Visible { get { return gameObject.activeSelf; } }
    private List<SelectableCardList> m_CardList = new List<SelectableCardList>();

    /// <summary>
    /// 显示窗口
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        if (Animator != null)
            Animator.SetBool("Visible", true);
    }

    /// <summary>
    /// 更新牌的信息
    /// </summary>
    /// <param name="list"></param>
    public void UpdateView(IEnumerable<ScripCardType.TScripCardNo[]> list)
    {
        // Old groups are destroyed first, so later indices refer only to the new list.
        Clear();
        foreach (var cardnos in list)
        {
            var cardlist = InstantiateCardList(cardnos);
            // False keeps the prefab's local layout instead of preserving its world position.
            cardlist.transform.SetParent(ListGroup.transform, false);
            cardlist.SelectChangedEvent.AddListener(OnCardListSelectChanged);
            cardlist.Toggle.group = ListGroup;
            m_CardList.Add(cardlist);
        }
    }

    /// <summary>
    /// 如果窗口显示就关闭
    /// </summary>
    public void Hide()
    {
        Clear();
        if (!gameObject.activeSelf)
            return;
        if (Animator != null)
            Animator.SetBool("Visible", false);
        gameObject.SetActive(false);
    }

    private void Clear()
    {
        foreach (var item in m_CardList)
        {
            item.Toggle.onValueChanged.RemoveAllListeners();
            item.CardList.Clear(true);
            Destroy(item.gameObject);
        }
        m_CardList.Clear();
        // Reset so that the first pick after a rebuild is always reported.
        Selection = null;
    }

    public void OnCardListSelectChanged(SelectableCardList list)
    {
        // A repeated report of the group already selected raises nothing. IndexOf gives -1 for a
        // list this popup does not hold.
        if (list == Selection)
            return;
        Selection = list;
        SelectChangedEvent.Invoke(this, m_CardList.IndexOf(Selection));
    }

    /// <summary>
    /// 创建一组牌
    /// </summary>
    /// <param name="cardNos"></param>
    /// <returns></returns>
    private SelectableCardList InstantiateCardList(ScripCardType.TScripCardNo[] cardNos)
    {
        var list = Instantiate(CardListPrefab) as SelectableCardList;
        var sprites = new CardSpriteBase[cardNos.Length];
        for (int i = 0; i < cardNos.Length; i++)
        {
            sprites[i] = Instantiate(CardPrefab) as CardSpriteBase;
            sprites[i].Value = (int)cardNos[i];
            // Rotation is reset so every card starts unrotated before the list lays out its
            // children.
            sprites[i].transform.localRotation = Quaternion.identity;
        }
        list.CardList.AddRange(sprites, false);
        list.CardList.UpdateChildrenTransform(false);
        return list;
    }
}
