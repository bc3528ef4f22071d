/*
 * Resizes its own RectTransform to the preferred size of a child Text plus that text's insets,
 * capped at MaxSize. Subclasses overriding Awake must call base.Awake, which caches both
 * transforms that the layout code uses.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ResizeableTextBackground : MonoBehaviour
{
    public Text TargetText;
    public Vector2 MaxSize = new Vector2(200,100);
    
    private RectTransform m_TextTrans;
    private RectTransform m_Trans;
    /// <summary>
    /// Grows to MaxSize before assigning the text so the layout starts from the largest allowed
    /// box, then shrinks to fit.
    /// </summary>
    public virtual void UpdateText(string text)
    {
        if(TargetText != null)
        {
            m_Trans.sizeDelta = MaxSize;
            TargetText.text = text;
            UpdateLayout();
        }
    }
    protected virtual void UpdateLayout()
    {
        // A preferred width of 150 with a left inset of 10 and an offsetMax.x of -10 gives 170,
        // within the cap of 200.
        float width = LayoutUtility.GetPreferredWidth(m_TextTrans) + m_TextTrans.offsetMin.x - m_TextTrans.offsetMax.x;
        float height = LayoutUtility.GetPreferredHeight(m_TextTrans) + m_TextTrans.offsetMin.y - m_TextTrans.offsetMax.y;
        m_Trans.sizeDelta = new Vector2(Mathf.Min(width, MaxSize.x), Mathf.Min(height, MaxSize.y));
    }
    protected virtual void Awake()
    {
        m_TextTrans = TargetText.rectTransform;
        m_Trans = GetComponent<RectTransform>();
    }
    void Start()
    {
        UpdateLayout();
    }
}
