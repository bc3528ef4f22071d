/*
 * Defines the string tags that start each room server message and builds such messages as string
 * lists. Each format method returns a new list that begins with a tag, then the room name, then
 * the message's fields as text in a fixed order. Any reader of these lists must use the same
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameBase
{
    public class RoomServerMsgType
    {
        public const string sgCountdown = "<sg_CountDown>";
        public const string sgDelegate = "<sg_Svr_Replace>";
        public const string sgPlayerMoney = "<sg_Player_Money>";
        public const string sgGameID = "<sg_QiJu_ID>";
        public const string sgPlayerJoinedRoom = "<sg_Qiju_Join>";
        public const string sgPlayerChangeSeat = "<sg_Exch_Seat>";
        public const string sgWaitingToStartGame = "<sg_Qiju_WaitStart>";

        public const string sgPlayerReady = "<sg_Qiju_Start>";

        public const string sgChangeRoom = "<sg_Swap_Room>";

        public const string sgPlayerUpgrade = "<sg_GradeChange>";

        public const string sgGameHistory = "<sg_Pai_Pu>";

        public const string sgActivePlayer = "<sg_Hit_ActivePlayer>";

        public const string sgPlayerRunaway = "<sg_Runaway>";

        public const string sgPlayerExitRoom = "<sg_Qiju_PlayerOut>";

        public const string sgPlayerComeback = "<sg_Return>";

        public const string sgGameStarted = "<sg_Begin_Play>";

        public const string sgWinMoneyInfos = "<sg_Win_MoneyChange>";

        public const string sgGameBalance = "<sg_Win_Balance>";

        public const string sgPlayerChat = "<sg_Chat>";

        /// <summary>
        /// Unlike the other constants this is a plain value, not an angle-bracketed tag.
        /// </summary>
        public const string csGameHistoryFlag = "Start";

        public const string sgChestInfo = "<sg_Chest_Info>";
    }

    /// <summary>
    /// 游戏房间包要求的格式
    /// </summary>

    public class RoomSvrMsgFormat
    {
        public RoomSvrMsgFormat()
        {

        }

        /// <summary>
        /// Null input gives null, not an empty list. The tag here is a literal rather than one of
        /// the RoomServerMsgType constants.
        /// </summary>
        public static List<string> formatPlayerInfos(TCharacterBase baseChr)
        {
            if (baseChr != null)
            {
                List<string> lstArg = new List<string>();
                lstArg.Add("<sh_UI>");
                lstArg.Add(baseChr.m_Name);
                // Sex is sent as the integer value of its enum.
                lstArg.Add(((int)baseChr.m_Sex).ToString());
                // Two fixed zero fields sit between the sex field and the grade fields.
                lstArg.Add("0");
                lstArg.Add("0");
                // Grade fields come in the order grade, current exp, upgrade exp.
                lstArg.Add(baseChr.m_Grade.grade.ToString());
                lstArg.Add(baseChr.m_Grade.curExp.ToString());
                lstArg.Add(baseChr.m_Grade.upgradeExp.ToString());

                lstArg.Add(baseChr.m_Region.regionID);
                lstArg.Add(baseChr.m_Region.regionName);
                return lstArg;
            }
            return null;
        }

        public static List<string> formatGameId(string roomName, string gameId)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgGameID);
            lstArg.Add(roomName);
            lstArg.Add(gameId);
            return lstArg;
        }

        public static List<string> formatPlayerMoney(string roomName, string playerName, long money)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgPlayerMoney);
            lstArg.Add(roomName);
            lstArg.Add(playerName);
            lstArg.Add(money.ToString());
            return lstArg;
        }

        public static List<string> formatPlayerJoined(string roomName, string playerName, int seatIdx, bool isReady)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgPlayerJoinedRoom);
            lstArg.Add(roomName);
            lstArg.Add(playerName);
            lstArg.Add(seatIdx.ToString());
            // The ready flag becomes text through GameBaseFuncs.boolToIntStr.
            lstArg.Add(GameBaseFuncs.boolToIntStr(isReady));
            return lstArg;
        }

        public static List<string> formatPlayerReady(string roomName, int seatIdx)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgPlayerReady);
            lstArg.Add(roomName);
            lstArg.Add(seatIdx.ToString());
            return lstArg;
        }

        public static List<string> formatPlayerUpgrade(string roomName, string playerName, TGrade newGrade)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgPlayerUpgrade);
            lstArg.Add(roomName);
            lstArg.Add(playerName);
            // The order here differs from formatPlayerInfos: current exp, upgrade exp, then grade
            // last.
            lstArg.Add(newGrade.curExp.ToString());
            lstArg.Add(newGrade.upgradeExp.ToString());
            lstArg.Add(newGrade.grade.ToString());
            return lstArg;
        }

        public static List<string> formatPlayerActive(string roomName, int seatIdx)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgActivePlayer);
            lstArg.Add(roomName);
            lstArg.Add(seatIdx.ToString());
            return lstArg;
        }

        public static List<string> formatGameStarted(string roomName)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgGameStarted);
            lstArg.Add(roomName);
            // Fixed trailing fields: -1 followed by three zeros.
            lstArg.Add("-1");
            lstArg.Add("0");
            lstArg.Add("0");
            lstArg.Add("0");
            return lstArg;
        }

        public static List<string> formatWonMoneyInfos(string roomName, long[] wonMoneyList)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgWinMoneyInfos);
            lstArg.Add(roomName);
            // Adds one entry per amount, in array order; a null or empty array leaves just the tag
            // and room. Example: room R with {100, -50} gives [sgWinMoneyInfos, R, 100, -50].
            if (wonMoneyList != null)
            {
                for (int i = 0; i < wonMoneyList.Length; i++)
                {
                    lstArg.Add(wonMoneyList[i].ToString());
                }
            }
            return lstArg;
        }

        public static List<string> formatGameBalance(string roomName)
        {
            List<string> lstArg = new List<string>();
            lstArg.Add(RoomServerMsgType.sgGameBalance);
            lstArg.Add(roomName);
            // Two empty fields give the message four entries in all.
            lstArg.Add(string.Empty);
            lstArg.Add(string.Empty);
            return lstArg;
        }
    }



}
