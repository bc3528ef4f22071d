/*
 * One cell of the server list that shows a server's name, multiple, minimum requirement and an
 * occupancy fill. When its button is pressed, it raises OnButtonClickEvent with that server.
 * ServerListSprite assigns servers through ResetSeverInfo and listens to the event.
 */
using GameBase;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Event that carries the chosen server.
/// </summary>
public class TSelectServerEvent : UnityEvent<GameBase.TGameServerBase> 
{
    
}

public class ServerInfoSprite : MonoBehaviour {
    private const string csLeatMoeyTitle = "悟性要求：";
    public Text ServerName;
    public DigitSprite Bet;
    public Text LeastLimit;
    public Image PersonCount;
    public GameObject LastLogonSign;
    private GameBase.TGameServerBase m_ServerInfo;
    /// <summary>
    /// Kept out of Unity serialization, so listeners are added in code to the instance created
    /// here.
    /// </summary>
    [System.NonSerialized]
    public TSelectServerEvent OnButtonClickEvent = new TSelectServerEvent();

    public bool IsLastLogonSign
    {
        set
        {
            this.LastLogonSign.SetActive(value);
        }
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void UpdateInfo()
    {
        this.ServerName.text = this.m_ServerInfo.m_ServerName;
        this.Bet.Value = (long)m_ServerInfo.m_Multiple;
        this.LeastLimit.text = string.Format("{0}{1}", csLeatMoeyTitle, this.m_ServerInfo.m_LeastMoney.ToString());

        this.PersonCount.fillAmount = GameBase.GameBaseFuncs.GetMapUserCount(this.m_ServerInfo.m_MaxPerson, this.m_ServerInfo.m_CurPerson, 150, 0.4f);
    }

    /// <summary>
    /// Stores the server before UpdateInfo, which reads every field from it.
    /// </summary>
    public void ResetSeverInfo(GameBase.TGameServerBase info)
    {
        this.m_ServerInfo = info;
        GameBase.TextLog.writeLine(TLogType.ltLog, string.Format("ResetSeverInfo:{0}", info.m_ServerName));
        this.UpdateInfo();
    }

    /// <summary>
    /// Raises the event only after a server has been assigned.
    /// </summary>
    public void DoButtonCliceEvent()
    {
        GameBase.TextLog.writeLine(GameBase.TLogType.ltLog,"DoButtonCliceEvent");
        if (this.m_ServerInfo != null && this.OnButtonClickEvent != null)
        {
            this.OnButtonClickEvent.Invoke(this.m_ServerInfo);
        }
    }
}
