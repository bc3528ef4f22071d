/*
 * Runs a countdown through CountDownHelper, whose callback OnTimer updates LastTime and the text.
 * It raises a Warning event once per run when the remaining time reaches WarningSec. A negative
 * remaining time or a call to Stop ends the run and raises End.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CountDownBase : MonoBehaviour
{
    [System.Serializable]
    public class CountDownEvent : UnityEvent<EventType>
    {
    }

    public enum EventType
    {
        End,
        Warning,
    }

    public CountDownEvent OnCountDownEvent = new CountDownBase.CountDownEvent();
    
    public Text CountDownText;

    public float WarningSec = 5f;

    public float TickDuration = 0.1f;

    public float LastTime { get; private set; }

    bool m_isWarning;

    Coroutine m_timeDownCoroutine = null;

    /// <summary>
    /// 开始倒计时
    /// </summary>
    /// <param name="seconds">倒计时时间(s)</param>
    public virtual void StartCountDown(float seconds)
    {
        // A duration of zero or less ends at once, raising End without starting a run.
        if (seconds <= 0f)
        {
            Stop();
            return;
        }
        if (m_timeDownCoroutine != null)
        {
            // Restarting stops the previous run without raising End.
            StopCoroutine(m_timeDownCoroutine);
        }
        m_isWarning = false;
        m_timeDownCoroutine = StartCoroutine(CountDownHelper.CountDownCoroutine(seconds, TickDuration, OnTimer));
    }
    
    /// <summary>
    /// 计时器回调
    /// </summary>
    /// <param name="lastSeconds"></param>
    protected virtual void OnTimer(float lastSeconds)
    {
        LastTime = lastSeconds;
        if (lastSeconds < 0f)
        {
            Stop();
            return;
        }
        if (lastSeconds <= WarningSec)
        {
            // firstWarn is true only on the first tick inside the warning window of each run,
            // since m_isWarning is reset on start and on stop.
            OnWarnTime(!m_isWarning);
            m_isWarning = true;
        }
        UpdateVeiw(lastSeconds);
    }
    
    /// <summary>
    /// 进入警告时间
    /// </summary>
    protected virtual void OnWarnTime(bool firstWarn)
    {
        if (firstWarn)
        {
            OnCountDownEvent.Invoke(EventType.Warning);
          
        }
    }
    
    /// <summary>
    /// 更新界面显示
    /// </summary>
    /// <param name="lastSeconds"></param>
    protected virtual void UpdateVeiw(float lastSeconds)
    {
        // Rounds up, so 4.2 seconds left shows 5 and 0 seconds shows 0.
        CountDownText.text = Mathf.CeilToInt(lastSeconds).ToString();
    }

    /// <summary>
    /// 中断倒计时
    /// </summary>
    public virtual void Stop()
    {
        if (m_timeDownCoroutine != null)
        {
            StopCoroutine(m_timeDownCoroutine);
            m_timeDownCoroutine = null;
        }
        m_isWarning = false;
        // End is raised even when nothing was running.
        OnCountDownEvent.Invoke(EventType.End);
    }
}
