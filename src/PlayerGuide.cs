/*
 * Shows named guide steps in groups: Awake collects every PlayerGuideStep under this object,
 * inactive ones included, into a dictionary keyed by Name. ShowStep hides the group shown last
 * before showing the requested names. Names with no matching step are skipped, and Current points
 * at the instance that woke most recently.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGuide : MonoBehaviour
{
    public PlayerGuideStep[] Steps;

    private Dictionary<string, PlayerGuideStep> m_steps;

    private string[] m_showSteps;

    void Awake()
    {
        Current = this;

        UpdateStepDic();
    }

    public static PlayerGuide Current { get; private set; }

    /// <summary>
    /// 显示步骤
    /// </summary>
    /// <param name="steps"></param>
    public void ShowStep(params string[] steps)
    {
        HideStep();

        foreach (var item in steps)
        {
            if (m_steps.ContainsKey(item))
            {
                m_steps[item].StepIn();
            }
        }

        // Kept so the next ShowStep or HideStep can step out exactly this group.
        m_showSteps = steps;
    }

    public void HideStep()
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
    }

    /// <summary>
    /// 步骤字典
    /// </summary>
    private void UpdateStepDic()
    {
        Steps = GetComponentsInChildren<PlayerGuideStep>(true);
        m_steps = new Dictionary<string, PlayerGuideStep>(Steps.Length);

        foreach (var item in Steps)
        {
            // With duplicate names, the first step found keeps the key.
            if (m_steps.ContainsKey(item.Name))
            {
                continue;
            }

            m_steps.Add(item.Name, item);
        }
    }
}
