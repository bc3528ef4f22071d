/*
 * Speech bubble that sets its text through the resizing base class and hides itself after a
 * duration, firing the Open and Close animator triggers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ChatBubble : ResizeableTextBackground
{
    public Animator BubbleAnimator;
    private float m_hideTime;
    public bool IsShowChat { get; private set; }
    /// <summary>
    /// Calls base.Awake so the base class caches its transforms.
    /// </summary>
    void Awake()
    {
        IsShowChat = false;
        base.Awake();
    }
    /// <summary>
    /// Each call moves the hide time to now plus duration, but only a call made while hidden starts
    /// CloseChat and fires Open. Repeated calls therefore extend the display rather than start more
    /// coroutines.
    /// </summary>
    public void ShowChat(string words,float duration)
    {
        m_hideTime = Time.time + duration;
        if (!IsShowChat)
        {
            StartCoroutine(CloseChat());
            if (BubbleAnimator != null)
            {
                BubbleAnimator.SetTrigger("Open");
            }
        }
        UpdateText(words);
        IsShowChat = true;
    }
    /// <summary>
    /// Polls every 0.1 s, so closing can trail the deadline by about that long.
    /// </summary>
    IEnumerator CloseChat()
    {
        while (Time.time < m_hideTime)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (BubbleAnimator != null)
        {
            BubbleAnimator.SetTrigger("Close");
        }
        IsShowChat = false;
    }
}
