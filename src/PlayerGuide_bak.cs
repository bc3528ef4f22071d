/*
 * Works like PlayerGuide, but the Steps array comes from the inspector and a MaskImage object is
 * used. Awake builds the name dictionary, then StopGuide hides every step and the mask. StartGuide
 * shows only the mask, and ShowStep hides the previous group before showing the named steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGuide_bak : MonoBehaviour
{
    public GameObject MaskImage;

    public PlayerGuideStep[] Steps;

    private Dictionary<string, PlayerGuideStep> m_steps;

    private string[] m_showSteps;

    void Awake()
    {
        Current = this;

        UpdateStepDic();

        // StopGuide reads m_steps, so it must follow UpdateStepDic, and it needs MaskImage
        // assigned.
        StopGuide();
    }

    public static PlayerGuide_bak Current { get; private set; }

    public void StartGuide()
    {
        if (MaskImage != null)
        {
            MaskImage.SetActive(true);
        }
    }

    public void StopGuide()
    {
        foreach (PlayerGuideStep item in m_steps.Values)
        {
            item.StepOut();
        }

        MaskImage.SetActive(false);
    }

    /// <summary>
    /// 显示步骤
    /// </summary>
    /// <param name="steps"></param>
    public void ShowStep(params string[] steps)
    {
        if (m_showSteps != null)
        {
            foreach (var item in m_showSteps)
            {
                if (m_steps.ContainsKey(item))
                {
                    m_steps[item].StepOut();
                }
            }
        }

        foreach (var item in steps)
        {
            if (m_steps.ContainsKey(item))
            {
                m_steps[item].StepIn();
            }
        }

        m_showSteps = steps;
    }

    /// <summary>
    /// 步骤字典
    /// </summary>
    private void UpdateStepDic()
    {
        // Steps must be set before Awake, since nothing here fills it.
        m_steps = new Dictionary<string, PlayerGuideStep>(Steps.Length);

        foreach (var item in Steps)
        {
            if (m_steps.ContainsKey(item.Name))
            {
                continue;
            }

            m_steps.Add(item.Name, item);
        }
    }
}
