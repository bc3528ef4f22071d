/*
 * Seat countdown that is shown on start and hidden on stop. At the first warning it starts the
 * Warn animation and, when enabled, repeats a clock sound every 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomCountDown : CountDownBase
{
    private float m_nextWarnTime = 0f;
    public Animator m_Animator;

    protected override void OnWarnTime(bool firstWarn)
    {
        if(firstWarn)
        {
            //开启闪烁动画
            m_Animator.SetBool("Warn", true);
        }
        // With StartCountDown(10, true) the threshold starts at 10, so the first warning plays the
        // sound at once and moves the threshold to LastTime minus 1.5. With sound off the
        // threshold is 0.
        if (m_nextWarnTime >= LastTime)
        {
            float subTime = 1.5f;
            m_nextWarnTime = LastTime - subTime;
            AudioSourceMgr.instance().playClockWarning();
        }
        base.OnWarnTime(firstWarn);
    }
    public void StartCountDown(float seconds, bool playWarnAudio)
    {
        m_nextWarnTime = playWarnAudio ? seconds : 0;
        gameObject.SetActive(true);
        m_Animator.SetBool("Warn", false);
        base.StartCountDown(seconds);
    }
    public override void Stop()
    {
        base.Stop();
        gameObject.SetActive(false);
    }
}
