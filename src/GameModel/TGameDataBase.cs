/*
 * Per-game state used by a game's controller: seat, room, replay and start flags, fee and the last
 * begin-play data. Restart returns it to the not-joined state, with -1 marking seat index and
 * action key as unassigned; BeginPlay and ServerName are left as they are.
 */
namespace GameModel
{
    public class TGameDataBase
    {
        public TGameDataBase()
        {
        }

        // must call this function while new a game model
        public int SelfSeatIndex { get; set; }
        public string RoomId { get; set; }
        public string ServerName { get; set; }

        // each game need a unique id,refer to the excuting config firse
        public int ActionKey { get; set; }

        // in the game history replay
        // IsInHistory = ture while receive 庄播放局 string
        // reset to be false while receive last
        public bool IsInHistroy { get; set; }

		//分享庄的费用
		public int Tax { get; set; }

        // selector
        public bool IsInChooseHit { get; set; }

        /// <summary>
        /// Set on each begin-play message by the controller and not cleared by Restart, so after a
        /// settlement it still holds the last round's values.
        /// </summary>
        public TBeginPlay BeginPlay { get; set; }

        // true while receive the TBeginPlay message, but deactive while the balance game. use it to avoid reconnect lost problem.
        public bool IsGameStarted { get; set; }

        // connect to the game server one time
        public virtual void Restart()
        {
            // self index
            SelfSeatIndex = -1;
            RoomId = string.Empty;
            Tax = 0;

            // game key
            ActionKey = -1;

            // history is completed    
            IsInHistroy = false;

            // game selector
            IsInChooseHit = false;

            // game start receive 1061
            IsGameStarted = false;
        }
    }
}
