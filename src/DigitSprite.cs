/*
 * Displays a long value in the attached Text component, optionally with an explicit sign.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Text))]
public class DigitSprite : MonoBehaviour 
{
    private Text m_numText;
    private Text NumText { get { return m_numText ?? (GetComponent<Text>()); } }

    public bool ShowSign;

    private long m_Value;
    public long Value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            UpdateView();
        }
    }

    /// <summary>
    /// Blanks the text without calling UpdateView, so the display stays empty until Value is next
    /// set.
    /// </summary>
    public void ClearValue()
    {
        NumText.text = string.Empty;
        m_Value = 0;
    }

    public void UpdateView()
    {
        if(ShowSign)
        {
            // Positive values get a plus sign and zero shows +0: 5 becomes +5, -5 stays -5.
            NumText.text = m_Value.ToString("+#;-#;+0");
        }
        else
        {
            NumText.text = m_Value.ToString();
        }
    }
}
