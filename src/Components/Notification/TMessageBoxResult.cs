namespace Components.Notification
{
    /// <summary>
    /// 消息框返回状态。
    /// </summary>
    public enum TMessageBoxResult
    {
        /// <summary>
        /// 关闭。
        /// </summary>
        mrClose = 0,

        /// <summary>
        /// 确认。
        /// </summary>
        mrOK = 1
    }
}
