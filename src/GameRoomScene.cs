/*
 * Room scene that turns server callbacks into updates of the player panels, chat, room info and
 * queue UI. It keeps two delegates: the base one supplies room data, seat indices, exit and start,
 * while the scene delegate handles chat, played cards and leaving the queue. When no base delegate
 * is set, exit, queue and self-player lookups fall back to a GameHallScene on the same GameObject.
 * Server seat indices become screen seats through mapSeatType. Many callbacks read m_DelegateBase
 * without a null check, so it must be set before they arrive.
 */
using UnityEngine;
using System.Collections;
using GameBase;
using System.Collections.Generic;
using ScripCardType;
using Components.Queue;
using UnityEngine.UI;

public class GameRoomScene : MonoBehaviour, IRoomSceneBase, IRoomScene
{
	public	RoomPlayerInfoManager	m_RoomPlayerInfoMgr;
    public RoomInfo m_RoomInfo;
	public	ChatManager 			m_ChatManager;
    public GameObject m_TuoGuanObj;
	public	RoomToolBar				m_ToolBar;
	public	Button	BtnStart;
	private	IRoomSceneBaseDelegate			m_DelegateBase;
	private	IRoomSceneDelegate				m_Delegate;
	private	GameHallScene					m_hallScene;

    /// <summary>
    /// The grade values are read from the returned player before RefeshGrade is called on it.
    /// </summary>
    void IRoomScene.didReceivePlayerUpgrade(int seatIndex)
    {
		TGameRoomCharacter		player = m_DelegateBase.clonePlayerBySeatIdx(seatIndex);
        this.m_RoomPlayerInfoMgr.PlayAddExpAnimation(mapSeatType(seatIndex), player.m_Grade, player.m_UpgradeInfo);
        player.RefeshGrade();
    }

	/// <summary>
	/// Awake sets this, so the most recently awakened scene is exposed, and the value is null
	/// before any Awake.
	/// </summary>
	private		static	GameRoomScene	m_InstanceScene;
	public	static	GameRoomScene	InstanceScene
	{
		get { return m_InstanceScene; }
	}

    void Awake()
    {
		m_InstanceScene = this;
		if(m_ToolBar != null)
		{
			m_ToolBar.OnClickeEvent.AddListener(doToolBarEvent);
			m_ToolBar.m_BtnReturn.interactable = true;
        }	
		// The hall scene found here is the fallback for exit, queueing and self-player lookups.
		m_hallScene = gameObject.GetComponent<GameHallScene>();		
    }
	
	// Use this for initialization
	void Start () 
	{
		// If no scene delegate is set by Start, the player panels are cleared and chat is turned
		// off.
		if(m_Delegate == null)
		{
			m_RoomPlayerInfoMgr.ClearAll();
			m_ChatManager.EnableChat = false;
		}
		else
		{
			m_ChatManager.EnableChat = true;
		}

        AudioSourceMgr.instance().playBackground(1);
	}

    public void initRoomScene(TGameServerBase serverInfo, bool isBackFromBalance)
    {
        if (!isBackFromBalance)
        {
            RoomPlayerAvatar avatarMgr = null;
            avatarMgr = RoomPlayerAvatar.Instance;
        }
        // The start button appears only when returning from balance. m_DelegateBase must already
        // be set, since roomName and requireCloneData are read without a check.
        this.BtnStart.gameObject.SetActive(isBackFromBalance);
        m_RoomInfo.UpdateVersion("1.00");
        m_RoomInfo.UpdateServerInfo(serverInfo.m_ServerName, serverInfo.m_Multiple.ToString(), m_DelegateBase.roomName);
        m_RoomPlayerInfoMgr.UpdatePlayerInfo(TSeatType.stBottom, m_DelegateBase.requireCloneData().self);

        m_ChatManager.EnableChat = m_Delegate != null;

        // The great-win message is shown once and then cleared from the shared data, so a later
        // init does not repeat it.
        if (TShareData.Instance.HasGreatWinInfo)
        {
            m_ChatManager.ShowChat(TSeatType.stBottom, TShareData.Instance.GreatWinInfo);
            TShareData.Instance.ClearGreatWinInfo();
        }

        // The chest scene opens only after a return from balance, and only when chest support is
        // on.
        if(isBackFromBalance && Chest.TChestData.Instance.IsSupport)
            Chest.ChestScene.InstanceScene.ShowChestScene();

    }
	
	private	void	doToolBarEvent(TToolBarEvetTpye	type)
    {
        TextLog.writeLine(TLogType.ltLog, string.Format("{0}", type));

        switch (type)
        {
			case TToolBarEvetTpye.tbetReturn:
                {
					OnExitHall();
				}
                break;
        }
    }

	/// <summary>
	/// Leaving the room through the base delegate comes first; the hall's exit is the fallback, and
	/// with neither nothing happens.
	/// </summary>
	public	void	OnExitHall()
	{
        TextLog.writeLine(TLogType.ltAssert, "OnExitHall");

		if(m_DelegateBase != null)
		{
			m_DelegateBase.requireExitGameRoom();
		}
		else if	(m_hallScene != null)
		{
			m_hallScene.requireExitHall();
		}
	}

	public	void	setSceneDelegate(IRoomSceneDelegate landlordDelegate)
	{
		m_Delegate = landlordDelegate;
	}

	public	void	didReceiveJoinedRoom()
	{
		RoomCommDataBase	data = m_DelegateBase.requireCloneData();
		m_RoomPlayerInfoMgr.UpdatePlayerInfo(mapSeatType(data.m_SeatIdx), data.self);		
	}

	public	void	update(long	msElapsed)
	{
	}

    public void setDelegateBase(IRoomSceneBaseDelegate delegateBase)
    {
        m_DelegateBase = delegateBase;
    }

	public	void	didReceiveRoomError(string err)
    {
        TextLog.writeLine(TLogType.ltError, err);
		Components.ConfirmationBox.ShowMessage(err, OnErrorBoxCallBack);
	}

    private void OnErrorBoxCallBack(bool done, object callback)
    {
		Controller.Instance.ExitHallForError();
    }

	public	void	didReceiveChangeRoom(string oldRoomName, string	newRoomName)
	{
	}

    public void updateSelfMoney(long money)
    {
        m_RoomPlayerInfoMgr.UpdateMoney(TSeatType.stBottom, money);
    }	
	
	public	void	updateUserBaseInfo(int seatIdx,	TGameRoomCharacter chr)
    {
        TSeatType seat = mapSeatType(seatIdx);
        m_RoomPlayerInfoMgr.UpdatePlayerInfo(seat, chr);
    }

    public void didReceiveDressExpired(TDressExpiredMessage msg)
    {
    }
	
	public	void	updateAvatarInfos(int seatIdx, TCharacterBase chr, bool isCompletion)
	{	
		if(isCompletion)
		{
			m_RoomPlayerInfoMgr.UpdatePlayerAvatar(mapSeatType(seatIdx), chr.m_Avatar, chr.m_Sex);
		}
	}

	public	void	updateAllUserInfo(List<TGameRoomCharacter> chrs)
	{
		for(int i = 0; i < chrs.Count; ++i)
		{
			TSeatType		seat = mapSeatType(i);

			m_RoomPlayerInfoMgr.UpdatePlayerInfo(seat, chrs[i]);	
		}
	}

    public void updateRemainOperationTimeInfo(int seatIdx, int msRemainTime, bool needEffect)
    {
    }
	
	public	void	updateCountdownInfo(int seatIdx, int msCountdownTime, bool usedBank)
	{
	}
	
	public	void	didReceiveChat(TChatInfo info)
	{
		if(m_ChatManager == null)
		{
			return;
		}

		// A message with an empty source name goes to the bottom seat instead of being mapped from
		// m_SrcSeatIndex.
		TSeatType		seat = string.IsNullOrEmpty(info.m_SrcName)  ? TSeatType.stBottom : mapSeatType(info.m_SrcSeatIndex);

		m_ChatManager.ShowChat(seat, info);
	}
	
	public	void	didReceivePlayerJoined(int seatIdx,	TGameRoomCharacter chr)
	{
		// Only seats below minPlayerCount get a panel update, but the server info line is
		// refreshed on every join.
		if(seatIdx < TOnlineGameInfos.instance().minPlayerCount)
		{
			TSeatType		seat = mapSeatType(seatIdx);
			m_RoomPlayerInfoMgr.UpdatePlayerInfo(seat, chr);	

			didReceivePlayerReady(seatIdx, chr.m_Ready);
		}

        TGameServerBase		server = m_DelegateBase.requireCloneCurServer();
        m_RoomInfo.UpdateServerInfo(server.m_ServerName, server.m_Multiple.ToString(), m_DelegateBase.roomName);
	}

    public	void	didReceivePlayerReady(int seatIdx, bool	ready)
	{
	}
	
	public	void	didReceivePlayerExitRoom(int seatIdx, bool isSelfExit)
	{
		// When self exits, every other seat's panel is cleared; otherwise only the leaver's is.
		// With minPlayerCount 4 and seatIdx 1, self exit clears seats 0, 2 and 3.
		if(isSelfExit)
		{			 
			processOthersQuit(seatIdx);
		}
		else
		{
			processPlayerQuit(seatIdx);
		}
	}

    public void didReceiveBindingReturnGoldInfo(TBindingReturnGoldInfo returnInfo)
    {
    }

	
	public	void	didReceiveWaitingToStartGame(bool needCountdown, int	msCountdown)
	{
	}

	public	void	didReceiveGameHistory(bool isInHistory)
	{
	}

    public void didReceiveGuideMessage(TGuideMessage guideMessage)
    {
        if (guideMessage.type == TGuideMessageType.gmRechargeGuide)
        {
            Components.ConfirmationBox.ShowMessage(guideMessage.message, OnErrorBoxCallBack);
        }
    }

    public void updateActivePlayer(int seatIdx)
    {
    }

	public	void	updatePlayerState(int seatIdx, TUserState	st)
	{
	}
	
	public	void	didReceiveGameStarted()
	{
	}	

	public	void	didReceiveGameBalance()
	{
    }

    public void didReceiveServerDelegate(int seatIdx, bool isDelegate)
    {
        // The m_TuoGuanObj indicator changes only for the player's own seat; other seats' flags
        // are ignored.
        if (seatIdx == m_DelegateBase.selfSeatIdx)
        {
            m_TuoGuanObj.SetActive(isDelegate);
        }
    }

    public  void  updateNetDelayState(bool isOverTime)
    {
    }

    public void updateSelfIsQueueing(bool isQueueing)
    {
        if (isQueueing)
        {
            QueueSprite.CreateInstance(requireDequeueInRoom);
            Chest.ChestScene.InstanceScene.ResetMouseEnable(false);
        }
        else
        {
            QueueSprite.ClearInstance();
            Chest.ChestScene.InstanceScene.ResetMouseEnable(true);
        }
    }

	/// <summary>
	/// With a base delegate, GameImport computes the seat relative to the player's own seat.
	/// Without one, the index modulo minPlayerCount is cast to TSeatType, so 5 with minPlayerCount
	/// 4 gives 1.
	/// </summary>
	private	TSeatType	mapSeatType(int	seatIdx)
	{
		if(m_DelegateBase != null)
		{
			TSeatType		seatType = GameImport.getSeatTypeBySeatIdx(seatIdx, m_DelegateBase.selfSeatIdx);

			return seatType;
		}

		return (TSeatType)(seatIdx % TOnlineGameInfos.instance().minPlayerCount);
	}

	private	void	processOthersQuit(int	selfIndex)
	{
		for(int	i = 0; i < TOnlineGameInfos.instance().minPlayerCount; ++i)
		{
			if(i != selfIndex)
			{
				processPlayerQuit(i);
			}
		}
	}

	private	void	processPlayerQuit(int	seatIndex)
	{
		// Negative and out-of-range indices are ignored.
		if(seatIndex >= 0 && seatIndex < TOnlineGameInfos.instance().minPlayerCount)
		{
			TSeatType		seatType = mapSeatType(seatIndex);	
			m_RoomPlayerInfoMgr.PlayerOut(seatType);			
		}
	}

    /// <summary>
    /// Clears the three non-bottom seats by fixed seat type, without going through mapSeatType.
    /// </summary>
    public void clearOtherPlayersInRoom()
    {
        m_RoomPlayerInfoMgr.PlayerOut(TSeatType.stLeft);
        m_RoomPlayerInfoMgr.PlayerOut(TSeatType.stTop);
        m_RoomPlayerInfoMgr.PlayerOut(TSeatType.stRight);
    }




    public void OnOutCard(TScripCardNo cardNo)
    {
        TextLog.writeLine(TLogType.ltLog, "out card -> " + cardNo);

        // Requires setSceneDelegate to have been called; unlike OnChat, there is no null check.
        m_Delegate.requestOutCard(cardNo);
    }

    public void OnChat(string destUserName, string words)
    {
        if (m_Delegate == null)
        {
            TextLog.writeLine(TLogType.ltError, "request chat but room delegate is null.");
            return;
        }
        m_Delegate.requestChat(destUserName, words);
    }


    public void OnCancleDelegate()
    {
        this.m_DelegateBase.requireCancelDelegate();
    }

    /// <summary>
    /// In a room, it asks to start, hides the button and shows the queue sprite, whose cancel calls
    /// requireDequeueInRoom. Without a base delegate, queueing is handed to the hall scene.
    /// </summary>
    public void DoStartGameEvent()
    {
        if (m_DelegateBase != null)
        {
            m_DelegateBase.requestToStart();
            this.BtnStart.gameObject.SetActive(false);
            Components.Queue.QueueSprite.CreateInstance(requireDequeueInRoom);
        }
        else if (this.m_hallScene != null)
        {
            this.m_hallScene.requireQueueInRoom();
        }
    }

    private void requireDequeueInRoom()
    {
        // Checks the scene delegate, not the base one; the start button comes back only on this
        // path.
        if (this.m_Delegate != null)
        {
            this.m_Delegate.requireQueueJoinRoom(false);
            this.BtnStart.gameObject.SetActive(true);
        }
        else if (this.m_hallScene != null)
        {
            this.m_hallScene.requireDequeueInRoom();
        }
    }

    private TCharacterBase getSelfPlayer()
    {
        // Tries the base delegate's own seat first, then the hall scene, and otherwise returns
        // null.
        if (m_DelegateBase != null)
        {
            int selfIndex = m_DelegateBase.selfSeatIdx;
            return m_DelegateBase.clonePlayerBySeatIdx(selfIndex);
        }
        if (this.m_hallScene != null)
        {
            return this.m_hallScene.GetSelfPlayer();
        }
        return null;
    }

    /// <summary>
    /// 获奖增加金币，当前只负责在界面上增加显示
    /// </summary>
    public void AddSelfMoney(int money)
    {
        // Works in the hall as well, through getSelfPlayer's fallback; with no player it logs an
        // error and changes nothing.
        TCharacterBase player = getSelfPlayer();
        if (player == null)
        {
            Debug.LogError("invaild player ");
            return;
        }

        // The new chip total is pushed to the bottom-seat panel through updateSelfMoney.
        player.m_Chip += money;

        updateSelfMoney(player.m_Chip);
    }
}
