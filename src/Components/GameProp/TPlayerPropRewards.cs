using System;

namespace Components.GameProp
{
    /// <summary>
    /// 玩家奖励装备道具属性.
    /// </summary>
    [Serializable]
    public struct TPlayerPropRewards
    {
        /// <summary>
        /// 玩家的座位号。
        /// </summary>
        public int seatIndex;

        /// <summary>
        /// 道具奖励的数据。
        /// </summary>
        public TEquipedPropRewards reward;
    }
}
