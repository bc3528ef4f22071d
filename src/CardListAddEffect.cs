/*
 * Shows the current get-card or out-card effect once cards appear in TargetList, waiting one
 * CardFlyTime first, and hides it again when the list empties.
 */
using UnityEngine;

public class CardListAddEffect : MonoBehaviour 
{
    public GameObject GetCardEffect;
    public GameObject OutCardEffect;
    public CardListSprite TargetList;

    private GameObject m_CurrentEffect;

    private float delayTime;
    private bool isShowing = false;

    public void ToggleGetCardEffect()
    {
        ToggleEffect(GetCardEffect);
    }

    public void ToggleOutCardEffect()
    {
        ToggleEffect(OutCardEffect);
    }

    /// <summary>
    /// Hides the previous effect if it is active and clears isShowing, so the next Update restarts
    /// the delay for the new effect when the list already holds cards.
    /// </summary>
    private void ToggleEffect(GameObject effect)
    {
        if(m_CurrentEffect != null && m_CurrentEffect.activeSelf)
        {
            m_CurrentEffect.SetActive(false);
        }

        m_CurrentEffect = effect;
        isShowing = false;
    }

    void Update()
    {
        if(isShowing)
        {
            if (TargetList.CardCount == 0)
            {
                m_CurrentEffect.gameObject.SetActive(false);
                isShowing = false;
            }
            else if (delayTime >= 0)
            {
                delayTime -= Time.deltaTime;
                if(delayTime < 0)
                {
                    m_CurrentEffect.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if(TargetList.CardCount > 0)
            {
                delayTime = TargetList.CardFlyTime;
                isShowing = true;
            }
        }
    }
}
