using System;

namespace Generic.Store
{
    /// <summary>
    /// 玩家拥有道具的属性，由 TBaseProp.data（dataTag 为 "wuxing-own"）解析而来。
    /// </summary>
    [Serializable]
    public class TOwnAttribute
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
        /// 道具剩余的生存时间（毫秒），负数为永久，0 为已过期。
        /// </summary>
        public long life;

        /// <summary>
        /// 续费的价格。
        /// </summary>
        public TPrice price;

        /// <summary>
        /// 出售的价格。
        /// </summary>
        public TPrice salePrice;

        /// <summary>
        /// 装备状态。
        /// </summary>
        public TOwnStatus status;
    }
}
