using System;

namespace Components.GameProp
{
    /// <summary>
    /// 描述玩家所拥有的道具状态。
    /// </summary>
    [Serializable]
    public enum TPropStatus
    {
        /// <summary>
        /// 道具被装备。
        /// </summary>
        psEquipped = 0,

        /// <summary>
        /// 道具被取下。
        /// </summary>
        psUnequipped = 1,

        /// <summary>
        /// 道具已经死掉。
        /// </summary>
        psDead = 2
    }
}
