/*
 * A single persistent Unity object owns the login (entrance), hall and room controllers in turn
 * and moves the player between scenes. Instance loads the Controller prefab on first access and
 * keeps it across scene loads. Update passes each frame's elapsed milliseconds to whichever
 * controllers exist. Each scene's Awake callback (server, room, balance) calls back here to
 * connect the newly loaded scene to the live controller. Delegate callbacks from the controllers
 * then load the next scene. Closing a controller also nulls its field, so the next step in the
 * flow builds a new one.
 */
using UnityEngine;
using CysaRa;

using Controllers.Game;
using GameModel;
using UnityEngine.UI;
using GameBase;
using GameBase.EngineImport;

using Components.CreateAvatar;
using Components.ServerScene;
using Logic.Game;
using Components.Rank;
using GameRank;

public class Controller : MonoBehaviour, Chest.IMainGameInfo, ICreateAvatarListener, IEntranceSceneBaseDelegate, IHallControllerDelegate, IRoomControllerDelegate, IServerSceneListern
{
    #region define
    static readonly string csControllerPrefabName = "Controller";
    static readonly string csCreateAvatarSceneName = "CreateAvatarScene";
    public static readonly string csServerSceneName = "ServerScene";
    static readonly string csRoomSceneName = "GameRoomScene";

    /// <summary>
    /// Reads the login name from m_EntranceCommData, which didReceiveSignInCompletion fills by
    /// assign.
    /// </summary>
    string Chest.IMainGameInfo.GetUserName()
    {
        return m_EntranceCommData.m_LoginInfo.userName;
    }

    string Chest.IMainGameInfo.GetMainGameVersion()
    {
        return TOnlineGameInfos.instance().clientVersion;
    }
    string Chest.IMainGameInfo.GetMainGameSign()
    {
        return TOnlineGameInfos.instance().gameSign;
    }

    static readonly string csGameBalaceScene = "BalanceScene";

    static readonly string csWinBalanceScene = "WinBalanceScene";
    #endregion

    #region MonoScene
    /// <summary>
    /// Message and handle logging are added only when Configs.g_IsLogMessage is set. The FPS
    /// counter shows if either the inspector flag or the config flag is on.
    /// </summary>
    private void Awake()
    {
        // With this flag true, the first GameServerSceneAwake shows the login page instead of
        // signing in automatically.
        m_IsLaunchLogonEntrance = true;

        m_GameArchive = GameArchive.Instance;
        TextLog.g_LogType = TLogType.ltAssert | TLogType.ltLog;
        if (Configs.g_IsLogMessage)
        {
            TextLog.g_LogType |= TLogType.ltMessage;
            TextLog.g_LogType |= TLogType.ltHandle;
        }

        if (m_FPSCounter != null)
        {
            m_FPSCounter.SetActive(m_IsShowingFPSCounter || Configs.g_IsFpsVisbile);
        }

        GameBase.GlobalSoundMgr.instance().isCanPlaying = m_GameArchive.isSoundOpened;

		GUIFormManager.Create ();
    }

    /// <summary>
    /// Teardown runs room, then hall (which also closes the chest controller), then entrance. The
    /// log is closed last so every step above can still write to it.
    /// </summary>
    private void OnApplicationQuit()
    {
        TextLog.writeLine(TLogType.ltLog, "OnDestroy");
        closeRoomController();
        TextLog.writeLine(TLogType.ltLog, "closeRoomController");
        CloseHallController();
        TextLog.writeLine(TLogType.ltLog, "CloseHallController");
        CloseEntranceController();
        TextLog.writeLine(TLogType.ltLog, "CloseEntranceController");
        LaunchManager.StartPreviousApplication();
        TextLog.writeLine(TLogType.ltLog, "LaunchManager.StartPreviousApplication()");
        TextLog.Close();
    }

    public void genericQuit()
    {
        TextLog.writeLine(TLogType.ltLog, "genericQuit");
        UnityImport.ForceQuit();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Converts the frame's delta seconds with the ms-per-second constant. The cast to long
        // drops any fractional millisecond.
        long time = (long)(Time.deltaTime * TTimeConst.csMsPerSec);

        if (m_EntranceController != null)
        {
            m_EntranceController.update(time);
        }
        if (m_HallController != null)
        {
            m_HallController.update(time);
        }
        if (m_RoomController != null)
        {
            m_RoomController.update(time);
        }
    }
    #endregion

    #region static
    static Controller m_Controller;

    /// <summary>
    /// On first access this initializes the online game infos before the prefab is created.
    /// DontDestroyOnLoad keeps this one Controller alive across every later LoadLevel call.
    /// </summary>
    public static Controller Instance
    {
        get
        {
            if (m_Controller == null)
            {
                Configs.initOnlineGameInfos();

                GameObject controllerPrefab = (GameObject)Resources.Load(csControllerPrefabName);
                GameObject controller = (GameObject)GameObject.Instantiate(controllerPrefab, Vector3.zero, Quaternion.identity);
                GameObject.DontDestroyOnLoad(controller);

                m_Controller = controller.GetComponent<Controller>();
            }

            return m_Controller;
        }
    }
    #endregion

    #region member
    GameArchive m_GameArchive;

    public bool m_IsShowingFPSCounter;
    public GameObject m_FPSCounter;

    TSceneType m_CurSceneType;
    MonoBehaviour m_CurScene;

    bool m_IsLaunchLogonEntrance = true;

    EntranceController m_EntranceController;
    HallControllerBase m_HallController;
    RoomController m_RoomController;

    Chest.ChestController m_ChestController;
    Chest.ChestScene m_ChestScene;
    #endregion

    #region serverScene
    /// <summary>
    /// Registers itself as the scene's listener. It signs in automatically with the stored online
    /// user on any visit after the first, or on the first visit when the program was started from
    /// the command line; otherwise it shows the login form. The flag is cleared afterwards, so
    /// returns from avatar creation, errors or hall exit sign in again without the form.
    /// </summary>
    public void GameServerSceneAwake(GameServerScene scene)
    {
        m_CurSceneType = TSceneType.stServerScene;
        m_CurScene = scene;
        scene.SetServerSceneListern(this);

        if (!m_IsLaunchLogonEntrance || LaunchManager.IsExecutedByCommandLine)
        {
            LoginEntrance(scene, GameArchive.Instance.onlineUser);
        }
        else
        {
            scene.ShowLogin();
        }

        m_IsLaunchLogonEntrance = false;
    }

    /// <summary>
    /// CreateAvatarScene is initialized with this object as listener before the level loads. The
    /// analytics sign-in here is paired with the sign-out in OnCreateAvatarCompletion.
    /// </summary>
    void LoadCreateAvatarScenes(TLoginInfo loignInfo, TCharacterBase character)
    {
        CreateAvatarScene.Init(loignInfo, "CreateAvatar", character, this);
        GAImportBase.SignIn("CreateAvatar");
        
        TextLog.writeLine(TLogType.ltAssert, "Application.LoadLevel(CreateAvatarSceneName)");
        Application.LoadLevel(csCreateAvatarSceneName);
        m_CurSceneType = TSceneType.stAvatarScene;
    }

    void SaveLogonInfo(string playerName, string password)
    {
        m_GameArchive.playerLogon(playerName, password);
    }

    /// <summary>
    /// On success the avatar is marked as existing and copied into the shared entrance data. The
    /// server scene is then reloaded, which goes through GameServerSceneAwake and signs in again.
    /// On cancel the application quits.
    /// </summary>
    public void OnCreateAvatarCompletion(bool done, TCharacterBase info)
    {
        GAImportBase.SignOut("CreateAvatar");

        if (done)
        {
            PlayerArchiveMgr.instance().SetAvatarExist(info.m_Name, true);
            PlayerArchiveMgr.instance().setPlayerInfos(info);
            if (requireCloneData() != null && info != null)
            {
                requireCloneData().m_Character.m_Avatar.assign(info.m_Avatar);
            }

            UnityEngine.Application.LoadLevel(csServerSceneName);
        }
        else
        {
            genericQuit();
        }
    }

    void CloseEntranceController()
    {
        if (m_EntranceController != null)
        {
            m_EntranceController.close();
            m_EntranceController = null;
        }
    }

    /// <summary>
    /// The chest controller is closed together with the hall, because InitChestController creates
    /// it from the hall's broadcast event.
    /// </summary>
    void CloseHallController()
    {
        if (m_HallController != null)
        {
            m_HallController.close();
            m_HallController = null;
        }

        CloseChestController();
    }

    /// <summary>
    /// Holds the server picked in requireSceneCompletion until GameRoomSceneAwake copies it into
    /// the entrance data.
    /// </summary>
    TGameServerBase m_JoinServerInfo = new TGameServerBase();

    /// <summary>
    /// Two cases. Without a room controller, this is the first arrival after login: the joined
    /// server goes into the entrance data, the entrance controller is closed, and the hall login
    /// starts. With an existing room controller, the player is returning from the balance scene:
    /// the controller is rebound to the freshly loaded scene instances and the game restarts on its
    /// existing comm.
    /// </summary>
    public void GameRoomSceneAwake(GameHallScene hallScene)
    {
        EntranceCommDataBase data = null;
        if (m_RoomController == null)
        {
            data = requireCloneData();
        }
        else
        {
            data = this.m_RoomController.requireCloneData().m_EntranceCommDataBase;
        }

        // The chest scene instance is new after every level load, so an existing chest controller
        // is pointed at it again.
        if (m_ChestController != null)
        {
            m_ChestController.SetSceneDelegate(Chest.ChestScene.InstanceScene);
        }
        if (m_RoomController != null)
        {
            m_RoomController.initController(m_RoomController.refLandlordComm, GameRoomScene.InstanceScene, false);
            GameRoomScene.InstanceScene.initRoomScene(data.m_SelectedServer, true);
            m_RoomController.SetGameControllerScene(GameModel.GameModelScene.InstanceScene);
            m_RoomController.restartGame();
        }
        else
        {
            data.m_SelectedServer = m_JoinServerInfo;
            CloseEntranceController();
            LoginHall(hallScene, data);
        }
    }

    /// <summary>
    /// An empty host name sends the player back to the server scene instead of connecting. A new
    /// GB2312 hall comm is built on every call. The hall controller is created once, subscribing
    /// InitChestController to its broadcast-init event, and is reused by later logins.
    /// </summary>
    void LoginHall(GameHallScene hallScene, EntranceCommDataBase entranceData)
    {
        if (string.IsNullOrEmpty(entranceData.m_SelectedServer.m_HostName))
        {
            TextLog.writeLine(TLogType.ltLog, "back to login page..");
            UnityEngine.Application.LoadLevel(csServerSceneName);

            return;
        }
        TextLog.writeLine(TLogType.ltLog, string.Format("LoginHall::{0} port:{1}", entranceData.m_SelectedServer.m_HostName, entranceData.m_SelectedServer.m_Port));

        //hall
        CustomHallComm hallComm = new CustomHallComm();
        hallComm.CommunicationEncoding = SysImport.getGB2312Encoding();
        hallComm.initComm(null, null, true, true);
        hallComm.initCustomInfosWithEntranceDataBase(entranceData);

        if (m_HallController == null)
        {
            m_HallController = new HallControllerBase();
            m_HallController.OnBroadcastInitCompletion.AddListener(InitChestController);
            m_HallController.setDelegate(this);
        }

        m_HallController.init(hallComm, hallScene);
        m_HallController.signIn();
    }

    EntranceCommDataBase m_EntranceCommData = new EntranceCommDataBase();

    /// <summary>
    /// Copies the signed-in data by value into the controller's own instance, then releases the
    /// entrance controller.
    /// </summary>
    public void didReceiveSignInCompletion(EntranceCommDataBase data)
    {
        m_EntranceCommData.assign(data);
        CloseEntranceController();
    }

    /// <summary>
    /// The stored server is reset before assign so it holds only joinedServer's values. Loading the
    /// room scene leads into GameRoomSceneAwake.
    /// </summary>
    public void requireSceneCompletion(IEntranceSceneBase scene, TGameServerBase joinedServer)
    {
        m_JoinServerInfo.reset();
        m_JoinServerInfo.assign(joinedServer);
        TShareData.Instance.CurServerId = joinedServer.m_ServerId;
        UnityEngine.Application.LoadLevel(csRoomSceneName);
    }

    /// <summary>
    /// The super block count is retained before reloading. The room scene then takes
    /// GameRoomSceneAwake's existing-controller branch.
    /// </summary>
    public void LoadRoomSceneFromBalance()
    {
        if (m_RoomController != null)
        {
            m_RoomController.retainSuperBlockCount();
        }
        UnityEngine.Application.LoadLevel(csRoomSceneName);
    }

    /// <summary>
    /// Builds a fresh GB2312 entrance comm on every login but creates the entrance controller only
    /// once.
    /// </summary>
    public void LoginEntrance(GameServerScene scene, TLoginInfo loginInfo)
    {
        EntranceComm comm = new EntranceComm();
        comm.CommunicationEncoding = SysImport.getGB2312Encoding();
        comm.initComm(null, null, true, true);
        comm.initCustomInfos();

        if (m_EntranceController == null)
        {
            m_EntranceController = new EntranceController();
        }
        m_EntranceController.initController(comm, scene);
        m_EntranceController.signIn(loginInfo);
    }
    #endregion

    #region implement ICreateAvatarDelegate
    public void RequestToCreateAvatar()
    {
        LoadCreateAvatarScenes(GameArchive.Instance.onlineUser, requireCloneData().m_Character);
    }

    /// <summary>
    /// Returns the live m_EntranceCommData rather than a copy, so callers such as
    /// GameRoomSceneAwake (which sets m_SelectedServer) change the controller's own state.
    /// </summary>
    public GameBase.EntranceCommDataBase requireCloneData()
    {
        return m_EntranceCommData;
    }
    #endregion

    #region implement IEntranceDelegate
    public void RequestCancelLogin()
    {
        TextLog.writeLine(TLogType.ltLog, "RequestCancelLogin");
        UnityImport.ForceQuit();
    }
    #endregion

    #region gameHall
    /// <summary>
    /// The room is closed before the hall, the same order used on application quit.
    /// </summary>
    public void ExitHallForError()
    {
        closeRoomController();
        CloseHallController();

        UnityEngine.Application.LoadLevel(csServerSceneName);
    }

    /// <summary>
    /// If the player does not want a room, the chest data is destroyed, the hall is closed and the
    /// server scene reloads. Otherwise the room comm reuses the hall's net client and dispatcher on
    /// first entry, or the existing room controller's comm. The scene instances are then rebound
    /// and initRoomScene receives the hall data's current server.
    /// </summary>
    public void didReceiveExitHall(IControllerBase sender, bool wantToJoinedRoom, CardNetClient netClient, DispatchMessage dispatcher, HallCommDataBase commData)
    {
        TextLog.writeLine(TLogType.ltLog, "didReceiveExitHall");
        if (!wantToJoinedRoom)
        {
            Chest.TChestData.DestroyData();

            CloseHallController();
            UnityEngine.Application.LoadLevel(csServerSceneName);

            return;
        }

        RoomComm roomComm = null;
        if (m_RoomController == null)
        {
            roomComm = new RoomComm();
            roomComm.CommunicationEncoding = SysImport.getGB2312Encoding();
            // The dispatcher's default channel is cleared before the room comm and prop controller
            // take it over from the hall.
            dispatcher.clear(DispatchMessage.TChannel.chDefault);
            Components.GameProp.PropController.CreateInstance().setDispatcher(dispatcher);
            roomComm.initComm(netClient, dispatcher, true, false);
            roomComm.initCommData(new RoomCommData(), commData);
        }
        else
        {
            roomComm = m_RoomController.refLandlordComm;
        }

        if (m_RoomController == null)
        {
            m_RoomController = new RoomController();
            m_RoomController.CreateGameController(roomComm.dispatcher, roomComm.netCtrl);
            m_RoomController.setDelegate(this);
        }
        m_RoomController.SetGameControllerScene(GameModel.GameModelScene.InstanceScene);
        m_RoomController.initController(roomComm, GameRoomScene.InstanceScene, false);
        GameRoomScene.InstanceScene.initRoomScene(commData.curServer, false);
    }

    #endregion

    #region gameroom
    void closeRoomController()
    {
        if (m_RoomController != null)
        {
            m_RoomController.close();
            m_RoomController = null;
        }
    }

    /// <summary>
    /// The room reference is dropped here, so a later didReceiveExitHall that joins a room builds a
    /// new RoomComm and RoomController. The hall is then asked to exit.
    /// </summary>
    public void didReceiveExitOnlineGame(IControllerBase sender, RoomCommDataBase commData)
    {
        m_RoomController = null;

        //exit to hall
        GAImportBase.SignOut(commData.serverInfo.m_ServerId);
        m_HallController.requireExitHall();
    }


    #endregion

    #region Chest
    /// <summary>
    /// Runs on the hall's broadcast-init event. The chest controller is created once per hall
    /// session, and only its scene delegate is refreshed on later events.
    /// </summary>
    void InitChestController(IModelSendData modelSendData, DispatchMessage dispatch)
    {
        if (m_ChestController == null)
        {
            m_ChestController = new Chest.ChestController(dispatch, modelSendData, this);
        }
        m_ChestController.SetSceneDelegate(Chest.ChestScene.InstanceScene);
    }

    void CloseChestController()
    {
        if (m_ChestController != null)
        {
            m_ChestController.Close();
            m_ChestController = null;
        }
    }
    #endregion

    #region ScoreBalance
    /// <summary>
    /// A winner-next-seat index of -1 skips the balance scene and returns straight to the room. Any
    /// other value loads the balance scene.
    /// </summary>
    public void OnePlayerBalanceFinish()
    {
        int m_WinnerIndex = m_RoomController.GameData.GetWinnerNextSeatIndex();
        if (m_WinnerIndex != -1)
        {
            LoadBalanceSecen();
        }
        else
        {
            LoadRoomSceneFromBalance();
        }
    }

    public void LoadBalanceSecen()
    {
        UnityEngine.Application.LoadLevel(csGameBalaceScene);
    }

    /// <summary>
    /// scene awake
    /// </summary>
    public void BalanceSceneAwake(BalanceScene.BalanceManager balanceManager)
    {
        // The index is used directly as an indexer. This relies on it not being -1, which
        // OnePlayerBalanceFinish checks before loading the balance scene.
        int m_WinnerIndex = m_RoomController.GameData.GetWinnerNextSeatIndex();

        balanceManager.ShowBalance(m_RoomController.GetRoomCharacterList(), m_RoomController.GameData[m_WinnerIndex].TableHuXi, m_RoomController.GameData[m_WinnerIndex].WinHuaYang, m_RoomController.GameData.Tax);
    }
    #endregion
}
