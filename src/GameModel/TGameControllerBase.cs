/*
 * Game controller base that acts as the comm layer's delegate. Begin-play, replay, settlement and
 * fee messages update the shared TGameDataBase. Active-player, settlement and begin-play events
 * also go on to the scene set by InitController. CreateGameData runs only after the base
 * constructor has already created the comm object and registered its handlers.
 */
namespace GameModel
{
    public abstract class TGameControllerBase : ModelBase.TModelControllerBase, IGameCommBaseDelegate
    {
        protected IGameModelSceneBase m_GameModelScene;
        protected TGameDataBase       m_GameData;
        protected IUserInfoManager    m_UserInfoMgr;

        protected abstract TGameDataBase CreateGameData();
        
        public TGameControllerBase(GameBase.DispatchMessage dispatch, GameBase.IModelSendData sendData)
            : base(dispatch, sendData)
        {
            m_GameData = CreateGameData();
        }    

		void IGameCommBaseDelegate.didReceivedGameInHistory(bool isInHistory)
		{
			m_GameData.IsInHistroy = isInHistory;
		}

		void IGameCommBaseDelegate.didReceivedHitActivePlayer(int seatIndex)
		{
			if (m_GameModelScene != null)
			{
				m_GameModelScene.didReceivedHitActivePlayer(seatIndex);
			}
		}

		void IGameCommBaseDelegate.didReceivedBalance()
		{
			// The scene hears of settlement while IsGameStarted is still true; only then is the
			// flag cleared.
			if (m_GameModelScene != null)
			{
				m_GameModelScene.didReceivedBalance();
			}
			m_GameData.IsGameStarted = false;
		}

		void IGameCommBaseDelegate.didReceivedBeginPlay(TBeginPlay data)
		{
			// The data is stored before the scene is notified, so the game data is already current
			// during the scene's call.
			m_GameData.BeginPlay = data;
			m_GameData.IsGameStarted = true;
			if (m_GameModelScene != null)
			{
				m_GameModelScene.didReceivedBeginPlay(data);
			}
		}

        public void SetUserInfoManager(IUserInfoManager userInfoMgr)
        {
            m_UserInfoMgr = userInfoMgr; 
        }

        public virtual void InitController(IGameModelScene gameModelScene)
        {
            m_GameModelScene = gameModelScene;
        }

		public void didReceiveGameTax(int tax)//收到创庄费用
		{
			m_GameData.Tax = tax;
		}

        public bool IsGameStarted
        {
            get { return m_GameData.IsGameStarted; }
        }
    }
}
