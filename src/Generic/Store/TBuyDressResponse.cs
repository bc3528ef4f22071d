namespace Generic.Store
{
    /// <summary>
    /// 购买服饰（buy-avatar-component-by-game-type）服务器返回的结果。
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TBuyDressResponse
    {
        /// <summary>
        /// 换装组合键 prefab/meshId/matId。
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// 换装类别。
        /// </summary>
        public string type = string.Empty;
        /// <summary>
        /// 剩余时间（毫秒）。
        /// </summary>
        public long val_time;
        /// <summary>
        /// 剩余的悟性。
        /// </summary>
        public long remainMoney;
        public string message = string.Empty;
    }
}
