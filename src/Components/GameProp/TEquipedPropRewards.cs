/*
 * One prop reward outcome, paired with a seat index by TPlayerPropRewards, carrying the prop's
 * status alongside the reward amounts.
 */
using System;

namespace Components.GameProp
{
    /// <summary>
    /// 玩家奖励的道具的属性和状态信息。
    /// </summary>
    [Serializable]
    public struct TEquipedPropRewards
    {
        /// <summary>
        /// 是否成功。
        /// </summary>
        public bool succ;

        /// <summary>
        /// 道具Id。
        /// </summary>
        public string id;

        /// <summary>
        /// 错误信息。
        /// </summary>
        public string msg;

        /// <summary>
        /// 道具奖励的完整奖励值。
        /// </summary>
        public long completeMoney;

        /// <summary>
        /// 道具奖励的动态值，小于完整奖励值。
        /// </summary>
        public long currentMoney;

        /// <summary>
        /// Status snapshot of the same prop, in the TEquipedPropStatus layout that operate results
        /// also use.
        /// </summary>
        public TEquipedPropStatus statusInfo;
    }
}
