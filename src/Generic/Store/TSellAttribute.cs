using System;

namespace Generic.Store
{
    /// <summary>
    /// 出售道具的属性，由 TBaseProp.data（dataTag 为 "wuxing-sell"）解析而来。
    /// </summary>
    [Serializable]
    public class TSellAttribute
    {
        /// <summary>
        /// 道具的资源Id（换装组合键）。
        /// </summary>
        public string res = string.Empty;

        /// <summary>
        /// 道具的级别。
        /// </summary>
        public int level;

        /// <summary>
        /// 道具的生存时间（毫秒），负数为永久。
        /// </summary>
        public long life;

        /// <summary>
        /// 道具的价格。
        /// </summary>
        public TPrice price;

        /// <summary>
        /// 购买赠送的悟性。
        /// </summary>
        public long rewardMoney;
    }
}
