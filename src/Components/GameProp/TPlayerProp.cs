using System;

namespace Components.GameProp
{
    /// <summary>
    /// 定义者拥有的道具的信息。
    /// </summary>
    [Serializable]
    public struct TPlayerProp
    {
        /// <summary>
        /// 道具Id。
        /// </summary>
        public string id;

        /// <summary>
        /// 道具级别。
        /// </summary>
        public int level;

        /// <summary>
        /// 道具生命值。
        /// </summary>
        public long life;

        /// <summary>
        /// 道具价格。
        /// </summary>
        public TPrice price;

        /// <summary>
        /// 道具实例ID。
        /// </summary>
        public string instance;

        /// <summary>
        /// 道具状态。
        /// </summary>
        public TPropStatus status;
    }
}
