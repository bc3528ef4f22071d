/*
 * Hall scene that registers itself with the Controller on Awake and forwards exit and queue
 * requests to the delegate given through setDelegateBase. When initialization completes, it fills
 * the room info and the player panel from the delegate's hall data and asks at once to join the
 * queue. Queue updates show or clear the queue sprite, switch chest mouse input off or on, and
 * show the start button only while not queued. Error and recharge-guide messages open a
 * confirmation box whose callback leaves the hall.
 */
using UnityEngine;
using System.Collections;
using GameBase;
using Components.Queue;
using UnityEngine.UI;

public class GameHallScene : MonoBehaviour, IHallSceneBase
{
    public RoomPlayerInfoSprite SelfPlayerInfo;
	public Button BtnStart;
    public ChatManager ChatManager;
    public RoomInfo m_RoomInfo;
	private	IHallSceneBaseDelegate	m_Delegate;

    void Awake()
    {
        Controller.Instance.GameRoomSceneAwake(this);
    }

    // Use this for initialization
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public	void	requireExitHall()
	{
        TextLog.writeLine(TLogType.ltLog, "requireExitHall");

		// With no delegate the request is silently dropped.
		if(m_Delegate != null)
		{
			m_Delegate.requireExitHall();
		}
	}

	public	void	update(long	msElapsed)
	{
	}

	/// <summary>
	/// Does nothing until a delegate is set; the hall data is requested once and that object feeds
	/// every display update below.
	/// </summary>
	public	void	didReceiveInitCompletion()
	{
		if(m_Delegate == null)
		{
			return;
		}

		Chest.ChestScene.InstanceScene.ChestSupport();
		HallCommDataBase		hallData = m_Delegate.requireCloneData();

		m_RoomInfo.UpdateVersion("1.00");
		m_RoomInfo.UpdateServerInfo(hallData.curServer.m_ServerName, hallData.curServer.m_Multiple.ToString(), "001");
        GAImportBase.SignIn(hallData.curServer.m_ServerId);

        PlayerArchiveMgr.instance().SetLastLogonServer(hallData.refSelfInfo.m_Name, hallData.curServer.m_ServerName);

        SelfPlayerInfo.UpdateInfo(hallData.refSelfInfo);
        RoomPlayerAvatar.Instance.UpdatePlayerAvatar(TSeatType.stBottom, hallData.refSelfInfo.m_Avatar, hallData.refSelfInfo.m_Sex);

		// The queue is joined here without any start-button press.
		m_Delegate.requireQueueJoinRoom(true);
	}

    public TCharacterBase GetSelfPlayer()
    {
        // Returns null when there is no delegate or no hall data; the delegate's data is requested
        // again for the result.
        if (m_Delegate == null || m_Delegate.requireCloneData() == null)
        {
            return null;
        }
        return m_Delegate.requireCloneData().refSelfInfo;
    }

    public void didReceivePlayerChat(TChatInfo info)
    {
        // Only system chat is shown, always at the bottom seat; other chat types are ignored here.
        if (info.m_Type == TChatType.ctSystem && ChatManager != null)
        {
            ChatManager.ShowChat(TSeatType.stBottom, info);
        }
    }

    public void didReceiveGuideMessageInHall(TGuideMessage msg)
    {
        // Only the recharge guide is handled. The queue UI is cleared and chest input re-enabled
        // before the box opens, and closing the box exits the hall.
        if (msg.type == TGuideMessageType.gmRechargeGuide)
        {
            QueueSprite.ClearInstance();
            Chest.ChestScene.InstanceScene.ResetMouseEnable(true);
            Components.ConfirmationBox.ShowMessage(msg.message, OnNotEnouthMoneyBoxCallBack);
        }
    }

	public	void	didReceiveNotEnoughMoney(string err)
	{
	}

    private void OnNotEnouthMoneyBoxCallBack(bool done, object callback)
    {
        requireExitHall();
    }

	public	void	updateQueueInfo(TQueueInfo	info)
	{
        if (info.selfIsQueue)
        {
            Components.Queue.QueueSprite.CreateInstance(requireDequeueInRoom);
            Chest.ChestScene.InstanceScene.ResetMouseEnable(false);
        }
        else
        {
            Components.Queue.QueueSprite.ClearInstance();
            Chest.ChestScene.InstanceScene.ResetMouseEnable(true);
        }

        this.BtnStart.gameObject.SetActive(!info.selfIsQueue);
	}

	public	void	requireDequeueInRoom()
	{
		if(m_Delegate != null)
		{
			m_Delegate.requireQueueJoinRoom(false);
		}
	}

	public	void	requireQueueInRoom()
	{
		if(m_Delegate != null)
		{
			m_Delegate.requireQueueJoinRoom(true);
		}
	}

	public	void	setDelegateBase(IHallSceneBaseDelegate	delegateBase)
	{
		m_Delegate = delegateBase;
	}

	public	void	didReceiveErr(string	err)
    {
        Components.ConfirmationBox.ShowMessage(err, doErrorMessageBoxCallBack);
	}

    /// <summary>
    /// The done flag is ignored: any close of the error box exits through the Controller.
    /// </summary>
    private void doErrorMessageBoxCallBack(bool done, object callback)
    {
        Controller.Instance.ExitHallForError();
    }

    public void didReceiveExit()
    {
        
    }
}
