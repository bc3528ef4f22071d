/*
 * Parses hall player-info messages into characters that are added to the shared user list, and
 * turns a not-enough-money message into a recharge guide message for the delegate.
 * registerMsgProcs adds that handler after the base registrations. It also passes the net client
 * and dispatcher to PropController.
 */
using System.Collections.Generic;
using GameBase;

namespace Logic.Game
{
    public class CustomHallComm : HallCommBase
    {
        public CustomHallComm()
        {
        }

        /// <summary>
        /// Unlike analyzePlayerBaseInfo in EntranceComm, this does not reset chr and always reads
        /// indexes 13 and 14. The message therefore needs at least 15 fields or indexing throws.
        /// Unread fields keep whatever chr already held.
        /// </summary>
        public static void analyzeCustomPlayerInfo(ref TCharacterBase chr, List<string> strList)
        {
            chr.m_Name = strList[1];
            chr.m_Chip = long.Parse(strList[2]);
            chr.m_Sex = (TSex)int.Parse(strList[3]);
            chr.m_Grade.curExp = ulong.Parse(strList[9]);
            chr.m_Grade.upgradeExp = ulong.Parse(strList[10]);
            chr.m_Grade.grade = int.Parse(strList[11]);
            chr.m_Region.regionID = strList[13];
            chr.m_Region.regionName = strList[14];
        }

        protected override void didReceiveUserInfo(List<string> strList, long receivedTimeTicks)
        {
            // Reuses the known character whose user name is at index 1. A new, reset character is
            // made only when none is found.
            TCharacterBase tCharacterBase = this.m_CommDataBase.getRefChrByUserName(strList[1]);
            if (tCharacterBase == null)
            {
                tCharacterBase = new TCharacterBase();
                tCharacterBase.reset();
            }
            CustomHallComm.analyzeCustomPlayerInfo(ref tCharacterBase, strList);
            this.m_CommDataBase.m_UserList.add(tCharacterBase);
        }

        protected void didNotEnoughMoney(List<string> strList, long receivedTimeTicks)
        {
            TGuideMessage guideMsg = new TGuideMessage();
            guideMsg.reset();
            guideMsg.type = TGuideMessageType.gmRechargeGuide;
            guideMsg.message = strList[1];
            if (m_DelegateBase != null)
            {
                m_DelegateBase.didReceiveGuideMessageInHall(guideMsg);
            }
        }

        protected override void registerMsgProcs()
        {
            // The base registrations run first, and then the hall-only handler is added on top of
            // them.
            base.registerMsgProcs();
            if (this.m_Dispatcher != null)
            {
                this.m_Dispatcher.registerMsgProc("<sh_NotEnough_Money>", new DispatchMessage.TMessageProc(this.didNotEnoughMoney), DispatchMessage.TChannel.chDefault);
                Components.GameProp.PropController.CreateInstance().setNetClient(netCtrl, CommunicationEncoding);
                Components.GameProp.PropController.CreateInstance().setDispatcher(dispatcher);
            }
        }
    }
}
