//客户端向远端游戏服务器发送的消息格式定义

using System.Collections.Generic;
using ChinesePokerAI;


namespace GameBase
{
    /// <summary>
    /// Builds outgoing room messages as string lists: the message tag first, then the room name,
    /// then the seat index.
    /// </summary>
    public class RoomClntMsgFormat
    {
        // 0 msg type
        // 1 roomName
        // 2 座位号
        // 3 ... 出牌
        public const string csRequestToPlayCards = "<cg_Da_Pai>";

        // 0 msg type
        // 1 roomName
        // 2 座位号
        public const string csRequestToFoldCards = "<cg_Null_Pai>";

        public const string csRequestPutCards = "<cg_Bai_Pai>";

        public const string csRequestDouble = "<cg_Double>";

        /// <summary>
        /// All cards go into one list element joined with ';'. For example, cards 3 and 17 give
        /// "3;17".
        /// </summary>
        public static List<string> formatRequestToPlayCards(string roomName, int seatIdx, TCardNo[] cards)
        {
            List<string> listRet = new List<string>();

            listRet.Add(RoomClntMsgFormat.csRequestToPlayCards);
            listRet.Add(roomName);
            listRet.Add(seatIdx.ToString());

            //出牌数组
            listRet.Add(GameImport.cardNoArrayToString(cards));

            return listRet;
        }

        /// <summary>
        /// Same layout as the play request, with no card element.
        /// </summary>
        public static List<string> formatRequestToFoldCards(string roomName, int seatIdx)
        {
            List<string> listRet = new List<string>();

            listRet.Add(RoomClntMsgFormat.csRequestToFoldCards);
            listRet.Add(roomName);
            listRet.Add(seatIdx.ToString());

            return listRet;
        }
    }
}
