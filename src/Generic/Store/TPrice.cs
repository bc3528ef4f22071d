using System;

namespace Generic.Store
{
    /// <summary>
    /// 描述道具的价格。
    /// </summary>
    [Serializable]
    public struct TPrice
    {
        /// <summary>
        /// 游戏币（悟性）。
        /// </summary>
        public int money;

        /// <summary>
        /// 游戏点券（金币）。
        /// </summary>
        public int coin;
    }
}
