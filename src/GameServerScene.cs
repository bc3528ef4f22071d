/*
 * Runs the server selection screen. It shows the title, player info and server list, hosts the
 * login and registration dialogs, and forwards results to an IServerSceneListern and the
 * Controller. Login input goes to the listener's LoginEntrance. The result returns through
 * didReceiveSignInCompletion, which copies the shared entrance data from the delegate and fills
 * the UI. Picking a server checks the player's chips against that server's minimum before the
 * listener is asked to complete the scene. The listener and delegate must be set before a server
 * is picked or sign-in completes, since those paths use them without a null check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameServerScene:MonoBehaviour,GameBase.IEntranceSceneBase,IEntranceScene
{
    public bool IsEditor;

    public ServerListSprite ServerListSprite;
    public RoomPlayerInfoSprite PlayerInfoSprite;
    public RoomToolBar ToolBar;
    public Text GameTitle;

    private IServerSceneListern m_Listern;
    private GameBase.IEntranceSceneBaseDelegate m_Delegate;
    /// <summary>
    /// Local copy of the shared entrance data, refreshed by assign at each sign-in completion; the
    /// character and server list are read from here.
    /// </summary>
    private GameBase.EntranceCommDataBase m_EntranceCommData = new GameBase.EntranceCommDataBase();
    /// <summary>
    /// Registers with Controller and connects the toolbar and server-list events; GameTitle,
    /// ToolBar and ServerListSprite must be assigned.
    /// </summary>
    void Awake()
    {
        GameTitle.text = Configs.GameTitle;
        ToolBar.OnClickeEvent.AddListener(doToolBarEvent);
        Controller.Instance.GameServerSceneAwake(this);
        this.ServerListSprite.OnSelectServerEvent.AddListener(DoLoginGameServer);
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetServerSceneListern(IServerSceneListern listern)
    {
        m_Listern = listern;
    }

    /// <summary>
    /// Only the return button is handled; it quits through the Controller.
    /// </summary>
    private void doToolBarEvent(TToolBarEvetTpye type)
    {
        switch(type)
        {
            case TToolBarEvetTpye.tbetReturn:
                {
                    Controller.Instance.genericQuit();
                }
                break;
        }
    }

    /// <summary>
    /// Also puts the character's avatar in the bottom seat.
    /// </summary>
    private void UpdatePlayerInfo(GameBase.TCharacterBase chr)
    {
        this.PlayerInfoSprite.UpdateInfo(chr);

        RoomPlayerAvatar.Instance.UpdatePlayerAvatar(GameBase.TSeatType.stBottom, chr.m_Avatar, chr.m_Sex);
    }

    private void UpdateServerListInfo(List<GameBase.TGameServerBase> serverList,string lastLogonServerName)
    {
        this.ServerListSprite.ResetServerInfos(serverList,lastLogonServerName);
    }

    /// <summary>
    /// If the player's chips are below the server's minimum, for example 500 against 1000, a box
    /// showing the required amount appears and the listener is not called.
    /// </summary>
    private void DoLoginGameServer(GameBase.TGameServerBase serverInfo)
    {
        if (m_EntranceCommData.m_Character.m_Chip < serverInfo.m_LeastMoney)
        {
            Components.ConfirmationBox.ShowMessage(string.Format("您的悟性值已不足,你至少需要{0}悟性值继续游戏,请到道具商城购买道具或选择低难度区域游戏。",serverInfo.m_LeastMoney),null, Components.ConfirmationBoxButtons.Yes,null);
            return;
        }

        this.m_Listern.requireSceneCompletion(this, serverInfo);
    }

    /// <summary>
    /// If CreateInstance returns null, no handlers are attached and no login dialog appears.
    /// </summary>
    public void ShowLogin()
    {
        Components.Login.LoginScene loginScene = Components.Login.LoginScene.CreateInstance();
        if (loginScene != null)
        {
            loginScene.CancelEvents.AddListener(this.DoCancelLoginEvent);
            loginScene.LoginEvents.AddListener(this.DoLoginEvent);
            loginScene.RegisterEvents.AddListener(this.DoRegisterEvent);
        }
    }

    private void RemoveLoginScene()
    {
        Components.Login.LoginScene.ClearInstance();
    }

    private void DoCancelLoginEvent(Components.Login.LoginScene scene)
    {
        this.RemoveLoginScene();
        GameBase.TextLog.writeLine(GameBase.TLogType.ltLog, "DoCancelLoginEvent");
        if (null != this.m_Listern)
        {
            this.m_Listern.RequestCancelLogin();
        }
    }

    /// <summary>
    /// The login scene stays open here; it is removed only when sign-in succeeds or reports an
    /// empty avatar.
    /// </summary>
    private void DoLoginEvent(Components.Login.LoginScene scene, string playerName, string password)
    {
        GameBase.TextLog.writeLine(GameBase.TLogType.ltLog, "DoLoginEvent:" + playerName);
        if (null != this.m_Listern)
        {
            this.m_Listern.LoginEntrance(this, GameImport.getLoginInfo(playerName, password));
        }
    }

    /// <summary>
    /// The login scene is removed only if the registration dialog was created, so a failed creation
    /// leaves login showing.
    /// </summary>
    private void DoRegisterEvent(Components.Login.LoginScene scene)
    {
        Components.Register.NewRegisterScenes register = Components.Register.NewRegisterScenes.createRegister(GameBase.TOnlineGameInfos.instance().gameSign, GameBase.SysUtils.getUDID(), GameBase.ConfigBase.csRegisterUrl, GameBase.ConfigBase.csAgreementUrl, GameBase.ConfigBase.csFetchCodeUrl);
        if (register != null)
        {
            this.RemoveLoginScene();
            register.CancelEvents.AddListener(this.DoRegisterCancelEvent);
            register.CompletionEvents.AddListener(this.DoRegisterCompletionEvent);
        }
    }

    /// <summary>
    /// Closes registration and creates a fresh login scene.
    /// </summary>
    private void DoRegisterCancelEvent(Components.Register.NewRegisterScenes sender)
    {
        Components.Register.NewRegisterScenes.closeRegister(sender);
        this.ShowLogin();
    }

    /// <summary>
    /// Goes through the cancel path first so a new login instance exists, then fills it with the
    /// registered credentials and, for auto-login, presses login on the user's behalf.
    /// </summary>
    private void DoRegisterCompletionEvent(Components.Register.NewRegisterScenes sender, Components.Register.TRegAction action, Components.Register.TRegisterResult result)
    {
        this.DoRegisterCancelEvent(sender);
        Components.Login.LoginScene loginScene = Components.Login.LoginScene.Instance;
        loginScene.SetLoginInfo(result.userName, result.password);
        if (action == Components.Register.TRegAction.raAutoLogin)
        {
            loginScene.OnLoginClicked();
        }
    }

    public void updateAvatarInfos(GameBase.TCharacterBase chr, bool isCompletion)
    {
        
    }

    /// <summary>
    /// Shows the message only for a valid notice; closing it calls doDressExpired.
    /// </summary>
    public void didReceiveDressExpired(GameBase.TDressExpiredMessage msg)
    {
        if (msg.getIsValid())
            Components.MessageBox.ShowMessage(msg.decription, doDressExpired, null);
    }

    private void doDressExpired(Components.MessageBox messageBox, object callBack)
    {
        this.updateAvatarInfos(m_EntranceCommData.m_Character, true);
    }

    public void update(long msElapsed)
    {
        
    }

    public void setDelegateBase(GameBase.IEntranceSceneBaseDelegate delegateBase)
    {
        GameBase.TextLog.writeLine(GameBase.TLogType.ltLog, "setDelegateBase");
        this.m_Delegate = delegateBase;
    }

    /// <summary>
    /// Copies the shared data before branching so every branch sees the current character, login
    /// info and server list. Success and empty-avatar both close login, store credentials and
    /// player info, fill the UI and notify the listener. Empty-avatar asks for avatar creation
    /// instead of starting the background music. The listed error results show a box that quits
    /// when closed, and any other result does nothing.
    /// </summary>
    public void didReceiveSignInCompletion(GameBase.TLoginResult result, string info)
    {
        GameBase.TextLog.writeLine(GameBase.TLogType.ltLog, "didReceiveSignInCompletion");
        GAImportBase.FirstLoginEntrance();    
        m_EntranceCommData.assign(m_Delegate.requireCloneData());
        switch (result)
        {
            case GameBase.TLoginResult.lrSuccess:
            case GameBase.TLoginResult.lrEmptyAvatar:
                {
                    this.RemoveLoginScene();
                    GameArchive.Instance.playerLogon(m_EntranceCommData.m_LoginInfo.userName,m_EntranceCommData.m_LoginInfo.password);
                    PlayerArchiveMgr.instance().setPlayerInfos(m_EntranceCommData.m_Character);//存储玩家信息

                    UpdatePlayerInfo(m_EntranceCommData.m_Character);
                    string lastLogonServerName = PlayerArchiveMgr.instance().GetLastLogonServer(m_EntranceCommData.m_Character.m_Name);
                    UpdateServerListInfo(m_EntranceCommData.m_ServerList,lastLogonServerName);

                    if (result == GameBase.TLoginResult.lrEmptyAvatar )
                    {
                        m_Listern.RequestToCreateAvatar();
                    }
                    else
                    {
                        AudioSourceMgr.instance().playBackground(0);                        
                    }
                    m_Listern.didReceiveSignInCompletion(m_EntranceCommData);
                }
                break;
            case GameBase.TLoginResult.lrUnregister:
            case GameBase.TLoginResult.lrMustResetPassword:
            case GameBase.TLoginResult.lrTimeOut:
            case GameBase.TLoginResult.lrNetError:
            case GameBase.TLoginResult.lrUnknownError:
                Components.ConfirmationBox.ShowMessage(info, OnErrorBoxCallBack, Components.ConfirmationBoxButtons.Yes, null);
                break;
        }
    }

    /// <summary>
    /// Closing any sign-in error box quits the game.
    /// </summary>
    private void OnErrorBoxCallBack(bool done, object callback)
    {
        Controller.Instance.genericQuit();
    }
}
