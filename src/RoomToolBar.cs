/*
 * Wires the room toolbar buttons. Help and return clicks are raised as TToolBarClickEvent values
 * on OnClickeEvent, and the bar adds its own handler to that event in Awake. That handler opens
 * the configured help address for help and only logs for guide. Both sound buttons flip the saved
 * sound setting, show the button that matches the new state and pass the setting to the global
 * sound manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameBase;


#region class TToolBarClickEvent
[System.Serializable]
public class TToolBarClickEvent : UnityEvent<TToolBarEvetTpye>
{
}
#endregion

public class RoomToolBar : MonoBehaviour
{
    public UnityEngine.UI.Button m_BtnSoundTurnOn;
    public UnityEngine.UI.Button m_BtnSoundTurnOff;
    public UnityEngine.UI.Button m_BtnHelp;
    public UnityEngine.UI.Button m_BtnReturn;
    public UnityEngine.Animator m_GuideTipAnim;
    public float m_GuideDuration;
    [System.NonSerialized]
    public TToolBarClickEvent OnClickeEvent = new TToolBarClickEvent();
    private static string s_loginUser;

    private GameObject m_Guide = null;

    #region override virtual function

    // Use this for initialization
    void Awake()
    {
        m_BtnHelp.onClick.AddListener(OnHelpEvent);
        m_BtnReturn.onClick.AddListener(OnRetrunEvent);
        m_BtnSoundTurnOff.onClick.AddListener(OnSoundTurnOffEvent);
        m_BtnSoundTurnOn.onClick.AddListener(OnSoundTurnOnEvent);

        // Other listeners on OnClickeEvent receive the same values; the bar's own handler does
        // nothing for the return event.
        OnClickeEvent.AddListener(doToolBarEvent);
    }

    void Start()
    {
        UpdateSoundButton();
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    #region event function
    void OnHelpEvent()
    {
        if (OnClickeEvent != null)
        {
            OnClickeEvent.Invoke(TToolBarEvetTpye.tbetHelp);
        }
    }

    void OnRetrunEvent()
    {
        if (OnClickeEvent != null)
        {
            OnClickeEvent.Invoke(TToolBarEvetTpye.tbetReturn);
        }
    }

    /// <summary>
    /// Both sound handlers toggle rather than set a value, and UpdateSoundButton keeps only the
    /// button for the current state visible.
    /// </summary>
    void OnSoundTurnOnEvent()
    {
        GameArchive.Instance.isSoundOpened = !GameArchive.Instance.isSoundOpened;
        UpdateSoundButton();
        GameBase.GlobalSoundMgr.instance().isCanPlaying = GameArchive.Instance.isSoundOpened;
    }

    void OnSoundTurnOffEvent()
    {
        GameArchive.Instance.isSoundOpened = !GameArchive.Instance.isSoundOpened;
        UpdateSoundButton();
        GameBase.GlobalSoundMgr.instance().isCanPlaying = GameArchive.Instance.isSoundOpened;
    }

    /// <summary>
    /// The off button shows while sound is off and the on button while it is on, so exactly one of
    /// them is active.
    /// </summary>
    void UpdateSoundButton()
    {
        m_BtnSoundTurnOff.gameObject.SetActive(!GameArchive.Instance.isSoundOpened);
        m_BtnSoundTurnOn.gameObject.SetActive(GameArchive.Instance.isSoundOpened);
    }
    #endregion

    #region private function
    private void doToolBarEvent(TToolBarEvetTpye type)
    {
        switch (type)
        {
            case TToolBarEvetTpye.tbetGuide:
                GameBase.TextLog.writeLine(TLogType.ltLog, "open player guide.");
                break;
            case TToolBarEvetTpye.tbetHelp:
                Application.OpenURL(Configs.g_OnlineHelpUrl);
                GameBase.TextLog.writeLine(TLogType.ltLog, "open url:" + Configs.g_OnlineHelpUrl);
                break;
            case TToolBarEvetTpye.tbetSoundTurnOff:
                break;
            case TToolBarEvetTpye.tbetSoundTurnOn:
                break;
        }
    }
    #endregion

}
