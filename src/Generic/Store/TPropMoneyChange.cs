/*
 * Carries the coin and money a player has left after a prop operation.
 */
using System;

namespace Generic.Store
{
    /// <summary>
    /// 道具操作后玩家剩余的财富。
    /// </summary>
    [Serializable]
    public class TPropMoneyChange
    {
        public long currentCoin;
        public long currentMoney;
    }
}
