using System;

namespace Components.GameProp
{
    /// <summary>
    /// 装备道具的状态信息。
    /// </summary>
    [Serializable]
    public struct TEquipedPropStatus
    {
        /// <summary>
        /// 道具Id。
        /// </summary>
        public string id;

        /// <summary>
        /// 道具状态。
        /// </summary>
        public TEquipedStatus status;

        /// <summary>
        /// 道具剩余时长。
        /// </summary>
        public long remain;

        /// <summary>
        /// 对局数。
        /// </summary>
        public int duiJu;

        /// <summary>
        /// 对局数限制。
        /// </summary>
        public int duiJuLimit;

        /// <summary>
        /// 经验值。
        /// </summary>
        public int exp;

        /// <summary>
        /// 下一级别的经验值。
        /// </summary>
        public int upgradeExp;

        /// <summary>
        /// 是否能升级。
        /// </summary>
        public bool upgrade;
    }
}
