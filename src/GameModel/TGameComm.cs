/*
 * Routes incoming room messages to the game logic. RegisterAllMsgProcs binds each message tag to a
 * handler. Most handlers turn the raw string list into a typed record through ParseRoomProtocol,
 * then pass it to the IGameCommDelegate held in the base class's m_Delegate. The handlers keep no
 * state of their own, and in most of them a record parsed while no delegate is set is simply
 * dropped. RemoveAllMsgProcs undoes the registration tag by tag, so the two methods must list the
 * same tags. Only the select-action and countdown handlers pass the receive time on to the
 * delegate.
 */
namespace GameModel
{
    using System.Collections.Generic;

    public class TGameComm : TGameCommBase
    {
        public TGameComm()
        {
        }
        /// <summary>
        /// The base registration runs first, then the 32 game-specific tags are added. Each tag
        /// added here needs a matching RemoveMsgProc call in RemoveAllMsgProcs, or it is never
        /// passed to RemoveMsgProc.
        /// </summary>
        public override void RegisterAllMsgProcs()
        {
            // Keeps the base class's own tags, including the money-change tag whose handler this
            // class overrides below.
            base.RegisterAllMsgProcs();

            RegisterMsgProc("<sg_Fa_Pai>", didReceiveDealCard);
            RegisterMsgProc("<sg_Fa_Pai_Last>", didReceiveDealCardLast);
            RegisterMsgProc("<sg_Fa_Pai_Last_InHand>", didReceivedDealCardLastInHand);
            RegisterMsgProc("<sg_Kan_Pai>", didReceivedKanCard);
            RegisterMsgProc("<sg_Select_Action>", didReceiveSelectAction);
            RegisterMsgProc("<sg_Select_Action_Cancel>", didReceiveSelectActionCancel);
            RegisterMsgProc("<sg_CountDown>", didReceiveCountDown);
            RegisterMsgProc("<sg_Seize_Pai>", didReceiveSeizeCard);
            RegisterMsgProc("<sg_Table_HuXi>", didReceiveTableHuXi);
            RegisterMsgProc("<sg_Ba_Kuai>", didReceiveBaKuai);
            RegisterMsgProc("<sg_Wei_Pai>", didReceiveWeiCard);
            RegisterMsgProc("<sg_Pao_Pai>", didReceivePaoCard);
            RegisterMsgProc("<sg_Ti_Pai>", didReceiveTiCard);
            RegisterMsgProc("<sg_Bu_Zhang>", didReceiveBuZhang);
            RegisterMsgProc("<sg_Da_Pai>", didReceiveDaPai);
            RegisterMsgProc("<sg_Eat_Pai>", didReceiveEatCard);
            RegisterMsgProc("<sg_Pen_Pai>", didReceiveButtCard);
            RegisterMsgProc("<sg_Fan_Xin>", didReceiveFanXin);
            RegisterMsgProc("<sg_Win_Pai>", didReceiveWinCard);
            RegisterMsgProc("<sg_ChooseHit>", didReceiveChooseHit);
            RegisterMsgProc("<sg_Hit_ActivePlayer>", didReceiveHitActivePlayer);
            RegisterMsgProc("<sg_Win_None>", didReceiveWinNone);
            RegisterMsgProc("<sg_Runaway>", didReceiveRunAway);
            RegisterMsgProc("<sg_Return>", didReceiveReturn);
            RegisterMsgProc("<sg_Hand_Pai>", didReceiveHandCard);
            RegisterMsgProc("<sg_Hand_WeiPai>", didReceiveHandWeiCard);
            RegisterMsgProc("<sg_Hand_TiPai>", didReceiveHandTiCard);
            RegisterMsgProc("<sg_ShengPais>", didReceiveShengCards);
            RegisterMsgProc("<sg_Win_PaiXing>", didReceiveWinPaiXing);
            RegisterMsgProc("<sg_Win_HuaYang>", didReceiveWinHuaYang);
            RegisterMsgProc("<sg_FengDing>", didReceiveFenDing);
            RegisterMsgProc("<sg_WuFuAlarm>", didReceiveWuFuAlarm);
        }
        /// <summary>
        /// Mirrors RegisterAllMsgProcs. The base tags are removed first, then the same 32 tags in
        /// the same order as they were registered.
        /// </summary>
        public override void RemoveAllMsgProcs()
        {
            base.RemoveAllMsgProcs();

            RemoveMsgProc("<sg_Fa_Pai>");
            RemoveMsgProc("<sg_Fa_Pai_Last>");
            RemoveMsgProc("<sg_Fa_Pai_Last_InHand>");
            RemoveMsgProc("<sg_Kan_Pai>");
            RemoveMsgProc("<sg_Select_Action>");
            RemoveMsgProc("<sg_Select_Action_Cancel>");
            RemoveMsgProc("<sg_CountDown>");
            RemoveMsgProc("<sg_Seize_Pai>");
            RemoveMsgProc("<sg_Table_HuXi>");
            RemoveMsgProc("<sg_Ba_Kuai>");
            RemoveMsgProc("<sg_Wei_Pai>");
            RemoveMsgProc("<sg_Pao_Pai>");
            RemoveMsgProc("<sg_Ti_Pai>");
            RemoveMsgProc("<sg_Bu_Zhang>");
            RemoveMsgProc("<sg_Da_Pai>");
            RemoveMsgProc("<sg_Eat_Pai>");
            RemoveMsgProc("<sg_Pen_Pai>");
            RemoveMsgProc("<sg_Fan_Xin>");
            RemoveMsgProc("<sg_Win_Pai>");
            RemoveMsgProc("<sg_ChooseHit>");
            RemoveMsgProc("<sg_Hit_ActivePlayer>");
            RemoveMsgProc("<sg_Win_None>");
            RemoveMsgProc("<sg_Runaway>");
            RemoveMsgProc("<sg_Return>");
            RemoveMsgProc("<sg_Hand_Pai>");
            RemoveMsgProc("<sg_Hand_WeiPai>");
            RemoveMsgProc("<sg_Hand_TiPai>");
            RemoveMsgProc("<sg_ShengPais>");
            RemoveMsgProc("<sg_Win_PaiXing>");
            RemoveMsgProc("<sg_Win_HuaYang>");
            RemoveMsgProc("<sg_FengDing>");
            RemoveMsgProc("<sg_WuFuAlarm>");
        }
        /// <summary>
        /// Casts the base-class delegate to the game interface on every access and returns null
        /// when none is set. Because the cast is explicit, a delegate that does not implement
        /// IGameCommDelegate throws InvalidCastException here instead of being skipped.
        /// TGameController sets itself through SetDelegate and implements the interface.
        /// </summary>
        private IGameCommDelegate RefDelegate
        {
            get
            {
                if (m_Delegate == null)
                {
                    return null;
                }
                else
                {
                    return (IGameCommDelegate)m_Delegate;
                }
            }
        }

        /// <summary>
        /// Parsing happens before the delegate check, so a malformed message throws even when no
        /// delegate is listening. The ParseRoomProtocol-based handlers below keep the same order.
        /// </summary>
        private void didReceiveDealCard(List<string> strList, long receivedTimeTicks)
        {
            TDealCard dealCard = ParseRoomProtocol.ParseDealCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeDealCard(dealCard);
            }
        }
        private void didReceiveDealCardLast(List<string> strList, long receivedTimeTicks)
        {
            TDealCardLast dealCardLast = ParseRoomProtocol.ParseDealCardLast(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeDealCardLastCard(dealCardLast);
            }
        }
        /// <summary>
        /// The handler reads nothing from the message, so the delegate only gets the notification.
        /// </summary>
        private void didReceivedDealCardLastInHand(List<string> strList, long receivedTimeTicks)
        {
            if (RefDelegate != null)
            {
                RefDelegate.DidReceiveDealedCardLastInHand();
            }
        }
        public void didReceivedKanCard(List<string> strList, long receivedTimeTicks)
        {
            TKanCard kanCard = ParseRoomProtocol.ParseKanCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DidReceivedKanCard(kanCard);
            }
        }
        /// <summary>
        /// Copies the receipt tick count onto the parsed action before forwarding it. No other
        /// parsed record in this class gets the receive time stored on it.
        /// </summary>
        private void didReceiveSelectAction(List<string> strList, long receivedTimeTicks)
        {
            TSelectAction selectAction = ParseRoomProtocol.ParseSelectAction(strList);
            selectAction.ReceiveTimeTicks = receivedTimeTicks;
            if (RefDelegate != null)
            {
                RefDelegate.DisposeSelectAction(selectAction);
            }
        }
        private void didReceiveSelectActionCancel(List<string> strList, long receivedTimeTicks)
        {
            TSelectActionCancel selectActionCancel = ParseRoomProtocol.ParseSelectActionCancel(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeSelectActionCancel(selectActionCancel);
            }
        }
        private void didReceiveSeizeCard(List<string> strList, long receivedTimeTicks)
        {
            TSeizeCard seizeCard = ParseRoomProtocol.ParseSeizeCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeSeizeCard(seizeCard);
            }
        }
        private void didReceiveTableHuXi(List<string> strList, long receivedTimeTicks)
        {
            TTableHuXi tableHuXi = ParseRoomProtocol.ParseTableHuXi(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeTableHuXi(tableHuXi);
            }
        }
        private void didReceiveBaKuai(List<string> strList, long receivedTimeTicks)
        {
            TBaKuai baKuai = ParseRoomProtocol.ParseBaKuai(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeBaKuai(baKuai);
            }
        }
        private void didReceiveWeiCard(List<string> strList, long receivedTimeTicks)
        {
            TWeiCard data = ParseRoomProtocol.ParseWeiCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeWeiCard(data);
            }
        }
        private void didReceivePaoCard(List<string> strList, long receivedTimeTicks)
        {
            TPaoCard data = ParseRoomProtocol.ParsePaoCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposePaoCard(data);
            }
        }
        private void didReceiveTiCard(List<string> strList, long receivedTimeTicks)
        {
            TTiCard data = ParseRoomProtocol.ParseTiCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeTiCard(data);
            }
        }
        private void didReceiveBuZhang(List<string> strList, long receivedTimeTicks)
        {
            TBuZhang data = ParseRoomProtocol.ParseBuZhang(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeBuZhang(data);
            }
        }
        private void didReceiveDaPai(List<string> strList, long receivedTimeTicks)
        {
            TDaCard data = ParseRoomProtocol.ParseDaCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeDaCard(data);
            }
        }
        private void didReceiveEatCard(List<string> strList, long receivedTimeTicks)
        {
            TEatCard data = ParseRoomProtocol.ParseEatCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeEatCard(data);
            }
        }
        /// <summary>
        /// The tag for this handler is sg_Pen_Pai, and the record type and delegate method use the
        /// Butt name for it.
        /// </summary>
        private void didReceiveButtCard(List<string> strList, long receivedTimeTicks)
        {
            TButtCard data = ParseRoomProtocol.ParseButtCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeButtCard(data);
            }
        }
        private void didReceiveFanXin(List<string> strList, long receivedTimeTicks)
        {
        }
        /// <summary>
        /// The controller stores this record as GameData.WindCard before the scene sees it.
        /// </summary>
        private void didReceiveWinCard(List<string> strList, long receivedTimeTicks)
        {
            TWinCard data = ParseRoomProtocol.ParseWinCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeWinCard(data);
            }
        }
        /// <summary>
        /// Forwards to a delegate member named like this handler. The controller keeps the record
        /// only when its seat lies inside the player-count range.
        /// </summary>
        private void didReceiveWinHuaYang(List<string> strList, long receivedTimeTicks)
        {
            TWinHuaYang data = ParseRoomProtocol.ParseWinHuaYang(strList);
            if (RefDelegate != null)
            {
                RefDelegate.didReceiveWinHuaYang(data);
            }
        }
        /// <summary>
        /// Reads the action key from index 2 and the seat from index 3 directly, without
        /// ParseRoomProtocol, and only when a delegate exists. int.Parse throws FormatException on
        /// a non-numeric field, and the indexer throws when the list has fewer than four entries.
        /// The controller uses the pair to open the hit window for its own seat.
        /// </summary>
        private void didReceiveChooseHit(List<string> strList, long receivedTimeTicks)
        {
            if (RefDelegate != null)
            {
                int actionKey = int.Parse(strList[2]);
                int seatIndex = int.Parse(strList[3]);
                RefDelegate.didReceiveChooseHit(actionKey, seatIndex);
            }
        }
        /// <summary>
        /// The seat index is field 2. As in didReceiveChooseHit, it is parsed only when a delegate
        /// exists, so with no delegate a malformed message goes unnoticed.
        /// </summary>
        private void didReceiveHitActivePlayer(List<string> strList, long receivedTimeTicks)
        {
            if (RefDelegate != null)
            {
                int seatIndex = int.Parse(strList[2]);
                RefDelegate.didReceivedHitActivePlayer(seatIndex);
            }
        }
        private void didReceiveWinNone(List<string> strList, long receivedTimeTicks)
        {
            TWinNone data = ParseRoomProtocol.ParseWinNone(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeWinNone(data);
            }
        }
        private void didReceiveRunAway(List<string> strList, long receivedTimeTicks)
        {
            TRunAway data = ParseRoomProtocol.ParseRunAway(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeRunAway(data);
            }
        }
        private void didReceiveReturn(List<string> strList, long receivedTimeTicks)
        {
            TReturn data = ParseRoomProtocol.ParseReturn(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeReturn(data);
            }
        }
        /// <summary>
        /// The controller clears that seat's hand before adding these cards, so a repeated message
        /// replaces the hand instead of appending to it.
        /// </summary>
        private void didReceiveHandCard(List<string> strList, long receivedTimeTicks)
        {
            THandCard data = ParseRoomProtocol.ParseHandCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeHandCard(data);
            }
        }
        /// <summary>
        /// The controller stores the record on the seat named inside it, replacing any earlier one;
        /// the Ti handler below does the same.
        /// </summary>
        private void didReceiveHandWeiCard(List<string> strList, long receivedTimeTicks)
        {
            THandWeiCard data = ParseRoomProtocol.ParseHandWeiCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeHandWeiCard(data);
            }
        }
        private void didReceiveHandTiCard(List<string> strList, long receivedTimeTicks)
        {
            THandTiCard data = ParseRoomProtocol.ParseHandTiCard(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeHandTiCard(data);
            }
        }
        /// <summary>
        /// Converts the message into card numbers with the shared card helper instead of
        /// ParseRoomProtocol. It passes 2, the same offset at which the directly read handlers find
        /// their first field. The controller replaces its base card list with the result.
        /// </summary>
        private void didReceiveShengCards(List<string> strList, long receivedTimeTicks)
        {
            var scripCards = ScripCardType.TScripCardCommonFunction.StrListToScripCardNos(strList, 2);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeShengCard(scripCards);
            }
        }
        private void didReceiveWinPaiXing(List<string> strList, long receivedTimeTicks)
        {
            TWinPaiXing data = ParseRoomProtocol.ParseWinPaiXing(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeWinPaiXing(data);
            }
        }
        /// <summary>
        /// The countdown records and the receipt ticks travel to the delegate as separate arguments
        /// instead of the ticks being stored on each record.
        /// </summary>
        private void didReceiveCountDown(List<string> strList, long receivedTimeTicks)
        {
            var countDowns = ParseRoomProtocol.ParseCountDown(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeCountDown(countDowns, receivedTimeTicks);
            }
        }
        /// <summary>
        /// The controller only stores this record in GameData; the scene is not notified.
        /// </summary>
        private void didReceiveFenDing(List<string> strList, long receivedTimeTicks)
        {
            TFenDing data = ParseRoomProtocol.ParseFenDing(strList);
            if (RefDelegate != null)
            {
                RefDelegate.DisposeFenDing(data);
            }
        }
        /// <summary>
        /// Overrides the base handler for money changes. It reads exactly three integers from
        /// indices 2 to 4, however long the list is. For entries "10", "-5", "-5" at those
        /// positions the delegate gets [10, -5, -5], and the controller writes them to seats 0, 1
        /// and 2. A list with fewer than five entries throws ArgumentOutOfRangeException from the
        /// indexer.
        /// </summary>
        protected override void didReceivedChangeMoney(List<string> strList, long receivedTimeTicks)
        {
            if (RefDelegate != null)
            {
                // The list is built only when a delegate exists, so with no delegate the fields
                // are never parsed.
                List<int> data = new List<int>();
                for (int i = 0; i < 3; ++i)
                {
                    data.Add(int.Parse(strList[2 + i]));
                }
                RefDelegate.DisposeChangeMoney(data);
            }
        }
        /// <summary>
        /// Forwarded to a public controller method of the same name, which passes it straight to
        /// the scene.
        /// </summary>
        private void didReceiveWuFuAlarm(List<string> strList, long receivedTimeTicks)
        {
            TWuFuAlarm wuFuAlarm = ParseRoomProtocol.ParseWuFuAlarm(strList);
            if (RefDelegate != null)
            {
                RefDelegate.didReceiveWuFuAlarm(wuFuAlarm);
            }
        }
    }
}
