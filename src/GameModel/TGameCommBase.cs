/*
 * Registers the common game message handlers and turns each incoming string list into a typed call
 * on the game delegate. It covers begin-play, replay state, active player, settlement and the fee
 * message. Until SetDelegate is called, every handler except the fee handler drops its message;
 * begin-play is still parsed first.
 */
using System.Collections.Generic;

namespace GameModel
{
    public class TGameCommBase : ModelBase.TModelCommBase
    {
        protected IGameCommBaseDelegate m_Delegate;

        public TGameCommBase()
        { }

        public void SetDelegate(IGameCommBaseDelegate gameDelegate)
        {
            m_Delegate = gameDelegate;
        }

        public override void RegisterAllMsgProcs()
        {
            base.RegisterAllMsgProcs();

            RegisterMsgProc(TGameCommonMsgType.sg_Begin_Play, didReceivedBeginPlay);
            RegisterMsgProc(TGameCommonMsgType.sg_Pai_Pu, didReceivedGameInHistory);
            RegisterMsgProc(TGameCommonMsgType.sg_Hit_ActivePlayer, didReceivedHitActivePlayer);
            RegisterMsgProc(TGameCommonMsgType.sg_Win_Balance, didReceivedBalance);
            RegisterMsgProc(TGameCommonMsgType.sg_Win_MoneyChange, didReceivedChangeMoney);

            // Registered by a literal ID rather than a TGameCommonMsgType constant; its handler
            // reads the fee from field 1.
            RegisterMsgProc("<sh_PaiJu_SvMoney>", didReceiveGameTax);//分享庄费用
        }

        public override void RemoveAllMsgProcs()
        {
            base.RemoveAllMsgProcs();
            
            RemoveMsgProc(TGameCommonMsgType.sg_Begin_Play);
            RemoveMsgProc(TGameCommonMsgType.sg_Pai_Pu);
            RemoveMsgProc(TGameCommonMsgType.sg_Hit_ActivePlayer);
            RemoveMsgProc(TGameCommonMsgType.sg_Win_Balance);
            RemoveMsgProc(TGameCommonMsgType.sg_Win_MoneyChange);
            RemoveMsgProc("<sh_PaiJu_SvMoney>");
        }

        /// <summary>
        /// Field 1 equal to "Start", in any letter case, sets the replay flag to true; any other
        /// value clears it.
        /// </summary>
        protected void didReceivedGameInHistory(List<string> strList, long receivedTimeTicks)
        {
            if (m_Delegate != null)
            {
                m_Delegate.didReceivedGameInHistory(GameBase.SysImport.strIsEqualIgnoreCase(strList[1], "Start"));
            }
        }

        /// <summary>
        /// The active seat index is taken from field 2; int.Parse throws if that field is not a
        /// whole number.
        /// </summary>
        protected void didReceivedHitActivePlayer(List<string> strList, long receivedTimeTicks)
        {
            if (m_Delegate != null)
            {
                m_Delegate.didReceivedHitActivePlayer(int.Parse(strList[2]));
            }
        }

        protected void didReceivedBalance(List<string> strList, long receivedTimeTicks)
        {
            if (m_Delegate != null)
            {
                m_Delegate.didReceivedBalance();
            }
        }

        /// <summary>
        /// Parses before checking the delegate, so a malformed message throws even when no delegate
        /// is set.
        /// </summary>
        protected void didReceivedBeginPlay(List<string> strList, long receivedTimeTicks)
        {
            TBeginPlay data = RoomProtocolBase.ParseBeginPlay(strList);
            if (m_Delegate != null)
            {
                m_Delegate.didReceivedBeginPlay(data);
            }
        }

        /// <summary>
        /// Money-change messages are received but ignored here; a subclass can override this to
        /// handle them.
        /// </summary>
        protected virtual void didReceivedChangeMoney(List<string> strList, long receivedTimeTicks)
        { }

        protected void didReceiveGameTax(List<string> strList, long receivedTimeTicks)
        {

            m_Delegate.didReceiveGameTax(int.Parse(strList[1]));
        }
    }    
}
