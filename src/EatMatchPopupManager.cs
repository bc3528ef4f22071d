/*
 * Runs a chain of up to three selection popups for one card and reports the chosen eat types. Show
 * stores the card and the option tree, clears the choices to -1 and fills the first popup from
 * tree entry 0. Each choice in a popup picks which tree entry feeds the next popup. The chain ends
 * when the next level has no options or the third popup is chosen from, and EatEvent then receives
 * the choices padded with etNull. Show must run before OnSelectChange, since both read the stored
 * tree and card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScripCardType;
using UnityEngine.Events;

public class EatMatchPopupManager : MonoBehaviour
{
    
    [System.Serializable]
    public class TEatEvent : UnityEvent<TEatType[]>
    {
    }

    /// <summary>
    /// A flat array of option lists; entry 0 holds the first-level options, and
    /// GetLevelEatTypeIndex finds the entries for deeper levels from earlier choices.
    /// </summary>
    private List<TEatType>[] m_eatTypeTree;
    public TEatEvent EatEvent;
    public EatMatchPopup EatPopup;
    public EatMatchPopup MatchPopup1;
    public EatMatchPopup MatchPopup2;
    public GameObject Background;

    /// <summary>
    /// The chosen row for each of the three levels; a slot is written only when that level's popup
    /// reports a selection.
    /// </summary>
    private int[] m_selectIndex = new int[3];
    private TScripCardNo m_cardNo;

    void Awake()
    {
        EatPopup.gameObject.SetActive(false);
        MatchPopup1.gameObject.SetActive(false);
        MatchPopup2.gameObject.SetActive(false);
    }

    public void Show(TScripCardNo cardNo, List<TEatType>[] eatTypeTree)
    {
        m_eatTypeTree = eatTypeTree;
        m_cardNo = cardNo;

        m_selectIndex[0] = -1;
        m_selectIndex[1] = -1;
        m_selectIndex[2] = -1;

        List<TScripCardNo[]> cardLists = generateLevelData(0);

        EatPopup.UpdateView(cardLists);
        EatPopup.Show();
        Background.SetActive(true);
    }

    public void Hide()
    {
        EatPopup.Hide();
        MatchPopup1.Hide();
        MatchPopup2.Hide();
        Background.SetActive(false);
    }

    /// <summary>
    /// Always sends three slots: the first levelCount take the chosen types and the rest take
    /// etNull, so levelCount 2 gives [choice0, choice1, etNull].
    /// </summary>
    void SubmitSelection(int levelCount)
    {
        TEatType[] eats = new TEatType[3];
        for (int i = 0; i < levelCount; ++i)
        {
            eats[i] = GetLevelEatType(i);
        }
        for (int i = levelCount; i < 3; ++i)
        {
            eats[i] = TEatType.etNull;
        }

        EatEvent.Invoke(eats);
    }

    /// <summary>
    /// A new first-level choice also hides the third popup, because its options came from the old
    /// choice.
    /// </summary>
    public void OnSelectChange(EatMatchPopup pop, int index)
    {
        if (pop == EatPopup)
        {
            m_selectIndex[0] = index;
            List<TScripCardNo[]> cardLists = generateLevelData(1);
            if (cardLists.Count > 0)
            {
                MatchPopup1.UpdateView(cardLists);
                MatchPopup1.Show();
                MatchPopup2.Hide();
            } else {
                SubmitSelection(1);
            }
        } else if (pop == MatchPopup1)
        {
            m_selectIndex[1] = index;
            List<TScripCardNo[]> cardLists = generateLevelData(2);
            if (cardLists.Count > 0)
            {
                MatchPopup2.UpdateView(cardLists);
                MatchPopup2.Show();
            } else {
                SubmitSelection(2);
            }
        } else if (pop == MatchPopup2)
        {
            m_selectIndex[2] = index;
            SubmitSelection(3);
        }
    }

    private List<TScripCardNo[]> generateLevelData(int level)
    {
        int index = GetLevelEatTypeIndex(level);
        return EatTypeToCardList(m_eatTypeTree[index]);
    }

    /// <summary>
    /// Level 1 uses the enum value of the chosen first-level type plus one. Level 2 uses that index
    /// times 6, plus 1, plus the value of the chosen second-level type, so values 2 and 4 give
    /// 3*6+1+4 = 23. Level 0 and any other level map to 0.
    /// </summary>
    int GetLevelEatTypeIndex(int level)
    {
        int index = 0;
        if (level == 1)
        {
            index = (int)(m_eatTypeTree[0][m_selectIndex[0]] + 1);
        }
        else if (level == 2)
        {
            int pIndex = (int)(m_eatTypeTree[0][m_selectIndex[0]] + 1);
            index = pIndex * 6 + 1 + (int)m_eatTypeTree[pIndex][m_selectIndex[1]];
        }

        return index;
    }

    TEatType GetLevelEatType(int level)
    {
        int index = GetLevelEatTypeIndex(level);
        return m_eatTypeTree[index][m_selectIndex[level]];
    }

    /// <summary>
    /// Keeps the order of the eat types, so popup row i matches entry i of the tree list used for
    /// the next lookup.
    /// </summary>
    private List<TScripCardNo[]> EatTypeToCardList(IEnumerable<TEatType> eatTypes)
    {
        var result = new List<TScripCardNo[]>();
        foreach (var eat in eatTypes)
        {
            result.Add(CardHelper.EatTypeToCardList(m_cardNo, eat));
        }
        return result;
    }
}
