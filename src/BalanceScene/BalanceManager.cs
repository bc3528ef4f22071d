/*
 * Fills the end-of-round screen: ShowBalance puts the winning seat in row 0 and the other seats in
 * rows 1 onward. It subtracts the tax from every player's money change, reports the tax to
 * analytics and updates each character's money. A coroutine then waits one second, attaches the
 * continue handler and animates the winner's money, and after three more seconds continues on its
 * own. m_BalanceFinish makes sure Controller.Instance.OnePlayerBalanceFinish is called once,
 * whether the button or the timer gets there first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using GameBase;
using GameModel;
using System.Collections;

namespace BalanceScene
{
    public class BalanceManager : MonoBehaviour
    {
        // 1 玩家信息显示组件集合
        public List<PlayerBalanceInfo> playerBalanceInfos;
        /// <summary>
        /// Indexed by the THuaYang value minus one, so the entry at 0 is the title for the value 1.
        /// </summary>
        public List<string> HuaYangTitle;

        public Button btnContinue;
        public Text textTax;

        private bool m_BalanceFinish = false;

        private void Awake()
        {
            Controller.Instance.BalanceSceneAwake(this);
            m_BalanceFinish = false;
        }

        private void InitPlayerInfo(int index, TGameRoomCharacter chr, bool isWinner)
        {
            playerBalanceInfos[index].UpdatePlayerInfo(chr, isWinner);
        }

        private void UpdateBalanceInfo(int index, int changePoint, int changeMoney)
        {
            playerBalanceInfos[index].UpdateChangePoint(changePoint);
            playerBalanceInfos[index].UpdateChangeMoney(changeMoney);
        }

        private void InitPlayerView(int index, TGameRoomCharacter chr, int changePoint, int changeMoney, bool isWinner = false)
        {
            InitPlayerInfo(index, chr, isWinner);
            UpdateBalanceInfo(index, changePoint, changeMoney);
        }

        // 显示赢牌时的相关信息
        private string GetWinCardTitle(bool isZiMo, THuaYang huaYang)
        {
            if (huaYang != THuaYang.HY_NORMAL)
            {
                // HY_NORMAL is handled by the else branch; any other value, such as one whose int
                // is 3, reads HuaYangTitle[2].
                return HuaYangTitle[(int)huaYang - 1];
            }
            else
            {
                return isZiMo ? "摸胡" : "胡";
            }
        }

        private void ShowWinnerSign(TWinHuaYang winHuaYang, bool isZiMo)
        {
            playerBalanceInfos[0].ShowWinCardSign(GetWinCardTitle(isZiMo, winHuaYang.HuaYang));
        }

        private void ShowLoserSign(int index)
        {
            // The range check keeps a row index past the end of the list from throwing.
            if (index >= 0 && index < playerBalanceInfos.Count)
            {
                playerBalanceInfos[index].ShowWinCardSign("炮");
            }
        }

        // 显示结算界面
        public void ShowBalance(List<TGameRoomCharacter> chrs, TTableHuXi tableHuXi, TWinHuaYang winHuaYang, int tax)
        {
            foreach (var item in chrs)
            {
                Debug.Log(string.Format("playerName:{0}\tmoney:{1}", item.m_Name, item.m_Chip));
            }

            GAImportBase.GameTax(TShareData.Instance.CurServerId, tax, true);

            textTax.text = string.Format("消耗:{0}", tax);

            // Row 0 is the winner at ToSeatIndex; its shown change is the rule's money change
            // minus the tax.
            InitPlayerView(0, chrs[tableHuXi.ToSeatIndex], BalanceRuleHelper.PlayerChangePoint(tableHuXi.ToSeatIndex, tableHuXi), BalanceRuleHelper.PlayerChangeMoney(tableHuXi.ToSeatIndex, tableHuXi)-tax, true);

            AudioSourceMgr.instance().playWinCheers();

            int index = 1;
            // Seats run up to minPlayerCount with the winner skipped. With three seats and seat 1
            // winning, seat 0 fills row 1 and seat 2 fills row 2, so playerBalanceInfos needs at
            // least minPlayerCount rows.
            for (int seatIndex = 0; seatIndex < TOnlineGameInfos.instance().minPlayerCount; seatIndex++)
            {
                if (seatIndex == tableHuXi.ToSeatIndex)
                {
                    continue;
                }

                InitPlayerView(index, chrs[seatIndex], BalanceRuleHelper.PlayerChangePoint(seatIndex, tableHuXi), BalanceRuleHelper.PlayerChangeMoney(seatIndex, tableHuXi) - tax);
                // Losers' money is shown at once without animation, while the winner's waits for
                // the coroutine.
                playerBalanceInfos[index].UpdatePlayerMoney(BalanceRuleHelper.PlayerChangeMoney(seatIndex, tableHuXi) - tax, false);
                if (BalanceRuleHelper.IsDianPao(seatIndex, tableHuXi.FromSeatIndex))
                {
                    ShowLoserSign(index);
                }
                index++;
            }

            // IsMoHu is given the number of seats in FromSeatIndex.
            ShowWinnerSign(winHuaYang, BalanceRuleHelper.IsMoHu(tableHuXi.FromSeatIndex.Length));

            StartCoroutine(PlayBalanceAnimation(BalanceRuleHelper.PlayerChangeMoney(tableHuXi.ToSeatIndex, tableHuXi) - tax));
        }

        private IEnumerator PlayBalanceAnimation(int winnerChangeMoney)
        {
            yield return new WaitForSeconds(1f);
            // The continue handler is attached only after the first second.
            btnContinue.onClick.AddListener(OnBtnContinueEvent);

            AudioSourceMgr.instance().playMoneyChanged();
            playerBalanceInfos[0].UpdatePlayerMoney(winnerChangeMoney, true);

            yield return new WaitForSeconds(3.0f);
            OnBtnContinueEvent();
        }

        private void OnBtnContinueEvent()
        {
            if (m_BalanceFinish)
            {
                return;
            }
            m_BalanceFinish = true;
            Controller.Instance.OnePlayerBalanceFinish();
        }
    }

}
