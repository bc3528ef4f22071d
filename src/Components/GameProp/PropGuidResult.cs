namespace Components.GameProp
{
    /// <summary>
    /// 表示道具引导的返回结果。
    /// </summary>
    public struct PropGuidResult
    {
        /// <summary>
        /// 存储是否有道具。
        /// </summary>
        public bool hasProp;

        /// <summary>
        /// 存储是否要购买道具。
        /// </summary>
        public bool toBuyProp;
    }
}
