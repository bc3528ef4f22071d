/*
 * Specialises the room message handler for this card game. Incoming messages arrive as string
 * lists, and the base class routes them to these overrides, which read fields by fixed position
 * into the characters held in RoomCommData. Two extra tags are registered on top of the base
 * dispatcher table. Seat events go to the IRoomCommDelegate set through setLandlordDelegate.
 * Great-win notices go either to TShareData or to the base delegate as chat. refLandlordData casts
 * the base data object, so that object has to be a RoomCommData.
 */
using GameBase;
using ScripCardType;
using System;
using System.Collections.Generic;
namespace GameBase
{
    public class RoomComm : RoomCommBase
    {
        protected IRoomCommDelegate m_LandlordDelegate = null;
        public RoomComm()
        {

        }

        protected override void didReceiveGameStarted(List<string> strList, long receivedTimeTicks)
        {
            base.didReceiveGameStarted(strList, receivedTimeTicks);
            // Resets the deal counter after the base has handled the start, so each game counts
            // dealt cards from zero.
            refLandlordData.m_DealedCardsCount = 0;
        }

        public override void analyzePlayerBaseInfo(ref TCharacterBase chr, List<string> strList)
        {
            // Fields are read by fixed position, and positions 4 to 8 and 12 are not used here.
            // The region pair is read only when the list has at least 15 entries, so a 14-entry
            // message leaves the region as reset() left it.
            chr.reset();
            chr.m_Name = strList[1];
            chr.m_Chip = Int64.Parse(strList[2]);
            chr.m_Sex = (TSex)int.Parse(strList[3]);
            chr.m_Grade.curExp = UInt64.Parse(strList[9]);
            chr.m_Grade.upgradeExp = UInt64.Parse(strList[10]);
            chr.m_Grade.grade = int.Parse(strList[11]);
            if(strList.Count > 14)
            {
                chr.m_Region.regionID = strList[13];
                chr.m_Region.regionName = strList[14];
            }
        }

        protected override void didReceivePlayerUpgrade(List<string> strList, long receivedTimeTicks)
        {
            base.didReceivePlayerUpgrade(strList, receivedTimeTicks);
            m_LandlordDelegate.didReceivePlayerUpgrade(m_CommDataBase.getSeatIdx(strList[2]));
        }

        protected override void didReceiveRefreshUserBaseInfo(List<string> strList, long receivedTimeTicks)
        {
            TCharacterBase baseChr = new TCharacterBase();
            analyzePlayerBaseInfo(ref baseChr, strList);
            updatePlayerInfo(baseChr);
        }

        protected override void brodcastChangeRoomMsg(string content, long receivedTimeTicks)
        {
            return;
        }

        protected void didReceiveNotEnoughMoney(List<string> strList, long receivedTimeTicks)
        {
            processErr(GameBaseFuncs.strListToString(strList, 1, string.Empty));
        }

        protected override void registerMsgProcs()
        {
            base.registerMsgProcs();
            if (m_Dispatcher != null)
            {
                m_Dispatcher.registerMsgProc("<sh_NotEnough_Money>", new DispatchMessage.TMessageProc(didReceiveNotEnoughMoney));
                m_Dispatcher.registerMsgProc(RoomSrvMsgType.s_Great_Win, new DispatchMessage.TMessageProc(didReceiveGreatWin));
            }
        }

        protected override void didReceivePlayerJoinedRoom(List<string> strList, long receivedTimeTicks)
        {
            var name = strList[2];
            // When the joining player is this client, every other seat is cleared, in the data and
            // through the delegate, before the base records the join.
            if (name.strIsEqualIgnoreCase(m_CommDataBase.selfName))
            {
                m_CommDataBase.clearOtherPlayersInRoom();
                if (m_LandlordDelegate != null)
                {
                    m_LandlordDelegate.clearOtherPlayersInRoom();
                }
            }
            base.didReceivePlayerJoinedRoom(strList, receivedTimeTicks);
        }

        private void didReceiveGreatWin(List<string> strList, long receivedTimeTicks)
        {
            TChatInfo chatInfo = default(TChatInfo);
            chatInfo.m_Type = TChatType.ctSystem;
            chatInfo.m_Content = strList[2];
            // strList[1] names the room. A win in this room is stored for later display, while a
            // win in another room is shown at once as a system chat line.
            if(strList[1].strIsEqualIgnoreCase(m_CommDataBase.m_RoomName))
            {
                TShareData.Instance.AssginGreatWinInfo(chatInfo);
            }
            else
            {
                m_DelegateBase.didReceiveChat(chatInfo);
            }
        }

        protected override void didReceiveWinMoneyInfos(List<string> strList, long receivedTimeTicks)
        {
            base.didReceiveWinMoneyInfos(strList, receivedTimeTicks);
            // Seats 0 to 3 take their money change from positions 2 to 5, so seat 2 reads
            // strList[4]. An empty seat is skipped, but its field keeps its position.
            for (int i = 0; i < 4; i++)
            {
                TRoomCharacter roomChr = (TRoomCharacter)refLandlordData.getPlayerInfoBySeatIdx(i);
                if(roomChr != null)
                {
                    roomChr.ChangeMoney = int.Parse(strList[i + 2]);
                }
            }
        }

        public void setLandlordDelegate(IRoomCommDelegate ldDelegate)
        {
            m_LandlordDelegate = ldDelegate;
        }

        public RoomCommData refLandlordData
        {
            get
            {
                return (RoomCommData)m_CommDataBase;
            }
        }
    }
}
