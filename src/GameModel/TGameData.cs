/*
 * Holds the data for one round of play: the last dealt card, the base cards, the win, pattern and
 * score records, and a per-player record for each seat. Player records are created once, in the
 * constructor, with keys 0 to minPlayerCount - 1. Restart resets every piece between rounds rather
 * than rebuilding the player dictionary. Indexers and helpers read the player records by absolute
 * seat index.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GameModel
{
    public class TGameData : TGameDataBase
    {
        public TDealCardLast DealCardLast;
        public List<ScripCardType.TScripCardNo> BaseCardNos = new List<ScripCardType.TScripCardNo>();
        /// <summary>
        /// Keys are 0 to minPlayerCount - 1; the indexer, HandWeiCard and HandTiCard throw
        /// KeyNotFoundException for any other index.
        /// </summary>
        public Dictionary<int, TPlayerGameData> PlayerGameDatas = new Dictionary<int, TPlayerGameData>();
        
        public TGameData()
        {
            for (int i = 0; i < GameBase.TOnlineGameInfos.instance().minPlayerCount; i++)
            {
                TPlayerGameData gameData = new TPlayerGameData();
                PlayerGameDatas.Add(i, gameData);
            }
        }
        
        public TWinCard WindCard;

        public TWinPaiXing WinPaiXing;

        public TFenDing FenDing;

        /// <summary>
        /// Returns the lowest seat index whose TableHuXiIsValid is true, or -1 if none is. This
        /// relies on the keys running contiguously from 0, as the constructor creates them. For
        /// example, if seat 0 is invalid and seat 1 is valid, the result is 1.
        /// </summary>
        public int GetWinnerNextSeatIndex()
        {
            for (int index = 0; index < PlayerGameDatas.Count; ++index)
            {
                if (!PlayerGameDatas[index].TableHuXiIsValid)
                {
                    continue;
                }

                return index;
            }

            return -1;
        }

        public override void Restart()
        {
            Debug.Log("RestartRestartRestartRestartRestart");
            base.Restart();

            // DealCardLast is cleared in place, while WindCard, FenDing and WinPaiXing are
            // replaced with new instances before clearing. Any outside references to the old
            // objects keep their old data.
            DealCardLast.Clear();
            
            WindCard = new TWinCard();
            WindCard.Clear();
            FenDing = new TFenDing();
            FenDing.Clear();
            WinPaiXing = new TWinPaiXing();
            WinPaiXing.Clear();
            BaseCardNos.Clear();

            TPlayerGameData gameData;
            // Clears each player record in place; the keys and the record instances stay the same
            // across rounds.
            for (Dictionary<int, TPlayerGameData>.ValueCollection.Enumerator itemator =
                PlayerGameDatas.Values.GetEnumerator();
                itemator.MoveNext();
                )
            {
                gameData = itemator.Current;
                gameData.Clear();
            }
            
        }


        public TPlayerGameData this[int index]
        {
            get { return PlayerGameDatas[index]; }
        }

        public int WinSeatIndex
        {
            get { return WindCard.SeatIndex; }
        }


        public THandWeiCard HandWeiCard(int index)
        {
            return PlayerGameDatas[index].HandWeiCard;
        }

        public THandTiCard HandTiCard(int index)
        {
            return PlayerGameDatas[index].HandTiCard;
        }


        public int FinalTunCount
        {
            get { return FenDing.TunCount; }
        }

        /// <summary>
        /// Logs the flag on every read before returning it.
        /// </summary>
        public bool IsFenDing
        {
            get
            {
                Debug.Log("IsFenDing;:" + FenDing.IsFenDing.ToString());
                return FenDing.IsFenDing;
            }
        }
    }
}
