/*
 * A guide step that shows its object on StepIn until its stored show count passes MaxShowTimes,
 * and hides it on StepOut.
 */
using UnityEngine;

public class PlayerGuideStep : MonoBehaviour
{
    public string Name;

    public int MaxShowTimes;

    public virtual void StepIn()
    {
        // The check is strictly greater, so with MaxShowTimes 2 the step still shows at counts 0,
        // 1 and 2.
        if (ShowTimes > MaxShowTimes)
        {
            return;
        }

        ShowTimes++;

        gameObject.SetActive(true);
    }

    public virtual void StepOut()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示次数
    /// </summary>
    public int ShowTimes
    {
        get { return PlayerArchiveMgr.instance().GetHelpTipShowTimes(string.Empty, Name); }
        // The assigned value is ignored; each assignment, as in ShowTimes++, makes one
        // AddPlayerGuideShowTimes call for this Name.
        private set { PlayerArchiveMgr.instance().AddPlayerGuideShowTimes(string.Empty, Name); }
    }
}
