/*
 * Shows the player's wealth on the store screens: money (悟性) and gold (金币). The store scene
 * updates it after every purchase or money query.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Generic.Store
{
    public class StorePlayerInfo : MonoBehaviour
    {
        public Text TextMoney;
        public Text TextGold;

        // 更新悟性
        public void UpdateMoney(long money)
        {
            if (TextMoney != null)
                TextMoney.text = StoreMessages.formatRechargeRemainChips(money);
        }

        // 更新金币
        public void UpdateGold(long gold)
        {
            if (TextGold != null)
                TextGold.text = StoreMessages.formatRechargeRemainGold(gold);
        }
    }
}
