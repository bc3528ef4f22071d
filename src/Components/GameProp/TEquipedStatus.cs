using System;

namespace Components.GameProp
{
    /// <summary>
    /// 装备状态。
    /// </summary>
    [Serializable]
    public enum TEquipedStatus
    {
        /// <summary>
        /// 特效激活。
        /// </summary>
        esActivity = 0,

        /// <summary>
        /// 特效未激活。
        /// </summary>
        esReady = 1,

        /// <summary>
        /// 特效发射。
        /// </summary>
        esLauched = 2,

        /// <summary>
        /// 特效冷却时间中。
        /// </summary>
        esCd = 3,

        /// <summary>
        /// 特效已销毁。
        /// </summary>
        esDead = 4
    }
}
