/*
 * Action bar that offers eat, bump, win and cancel buttons during a timed decision. ShowOperation
 * enables the allowed buttons and starts a countdown that ticks every 0.1 seconds. Its callback
 * updates the seconds label, beeps near the end and hides the bar once time runs out. Button
 * clicks only forward the chosen Operation to OperationEvent; hiding is left to the caller or to
 * the timeout.
 */
using UnityEngine;
using UnityEngine.UI;

public class OperationBar : MonoBehaviour
{
    /// <summary>
    /// 玩家操作请求
    /// </summary>
    public enum Operation
    {
        Eat,
        Bump,
        Win,
        Cancle,
    }
    [System.Serializable]
    public class TOperationEvent : UnityEngine.Events.UnityEvent<Operation> { }

    public TOperationEvent OperationEvent;
    public Button BtnEat, BtnBump, BtnWin, BtnCancle;
    public Text TxtTime;
    /// <summary>
    /// Seconds left at which warning beeps begin. At 0, no beep plays while time remains.
    /// </summary>
    public float WarnTime = 0;
    private float m_nextWarnTime = 0;
    private Coroutine m_timeDown;

    private Animator m_animator;
    private Animator Animator
    {
        get { return m_animator ?? GetComponent<Animator>(); }
    }

    /// <summary>
    /// 添加玩家操作
    /// </summary>
    /// <param name="time"></param>
    /// <param name="eat"></param>
    /// <param name="bump"></param>
    /// <param name="win"></param>
    /// <param name="cancle"></param>
    public void ShowOperation(float time, bool eat, bool bump, bool win, bool cancle)
    {
        BtnEat.interactable = eat;
        BtnBump.interactable = bump;
        BtnWin.interactable = win;
        BtnCancle.interactable = cancle;
        //启动倒计时
        if (m_timeDown != null)
        {
            StopCoroutine(m_timeDown);
        }
        m_timeDown = CountDownHelper.StartCountDown(this, time, 0.1f, CountDownCallback);
        // Reset on each show so the beep schedule starts again from WarnTime.
        m_nextWarnTime = WarnTime;
        Animator.SetBool("Visible", true);
    }

    /// <summary>
    /// 隐藏玩家更多操作
    /// </summary>
    public void HideOperationBar()
    {
        Animator.SetBool("Visible", false);
        // Stopping the coroutine prevents a late tick from hiding the bar or beeping again.
        if (m_timeDown != null)
        {
            StopCoroutine(m_timeDown);
            m_timeDown = null;
        }
    }

    /// <summary>
    /// 倒计时回调
    /// </summary>
    /// <param name="lastTime"></param>
    private void CountDownCallback(float lastTime)
    {
        if (lastTime < 0)
        {
            HideOperationBar();
            return;
        }
        // Rounded up, so 0.3 seconds left still shows 1.
        TxtTime.text = Mathf.CeilToInt(lastTime).ToString();
        // With WarnTime 5, beeps fall on the first tick below 5, then below 3.5, 2 and 0.5.
        if (m_nextWarnTime > lastTime)
        {
            AudioSourceMgr.instance().playClockWarning();
            m_nextWarnTime -= 1.5f;
        }
    }

    /// <summary>
    /// 吃
    /// </summary>
    public void OnButtonEatClick()
    {
        RequestOperation(Operation.Eat);
    }
    /// <summary>
    /// 碰
    /// </summary>
    public void OnButtonBumpClick()
    {
        RequestOperation(Operation.Bump);
    }
    /// <summary>
    /// 胡
    /// </summary>
    public void OnButtonWinClick()
    {
        RequestOperation(Operation.Win);
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void OnButtonCancleClick()
    {
        RequestOperation(Operation.Cancle);
    }
    /// <summary>
    /// 请求发送操作
    /// </summary>
    /// <param name="ope"></param>
    private void RequestOperation(Operation ope)
    {
        OperationEvent.Invoke(ope);
    }
}
