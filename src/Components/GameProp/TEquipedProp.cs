using System;

namespace Components.GameProp
{
    /// <summary>
    /// 定义装备道具的信息。
    /// </summary>
    [Serializable]
    public struct TEquipedProp
    {
        /// <summary>
        /// 道具的Id。
        /// </summary>
        public string id;

        /// <summary>
        /// 道具的资源Id。
        /// </summary>
        public string res;

        /// <summary>
        /// 道具名称。
        /// </summary>
        public string name;

        /// <summary>
        /// 道具的描述。
        /// </summary>
        public string desc;

        /// <summary>
        /// 道具的级别。
        /// </summary>
        public int level;

        /// <summary>
        /// 道具的生存盘数。
        /// </summary>
        public long life;

        /// <summary>
        /// 道具的状态信息。
        /// </summary>
        public TEquipedPropStatus statusInfo;
    }
}
