using System;

namespace Components.GameProp
{
    /// <summary>
    /// 描述使用道具的需求条件
    /// </summary>
    [Serializable]
    public struct TPropRequirement
    {
        /// <summary>
        /// 游戏币需求量.
        /// </summary>
        public int money;

        /// <summary>
        /// 游戏点券需求量。
        /// </summary>
        public int coin;
    }
}
