using System;

namespace Components.GameProp
{
    /// <summary>
    /// 描述道具的价格。
    /// </summary>
    [Serializable]
    public struct TPrice
    {
        /// <summary>
        /// 游戏币。
        /// </summary>
        public int money;

        /// <summary>
        /// 游戏点券。
        /// </summary>
        public int coin;
    }
}
