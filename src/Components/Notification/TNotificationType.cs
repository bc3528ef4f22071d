namespace Components.Notification
{
    /// <summary>
    /// 通知消息类型.
    /// </summary>
    public enum TNotificationType
    {
        /// <summary>
        /// 游戏升级。
        /// </summary>
        ntGameUpgrade = 0,

        /// <summary>
        /// 系统消息。
        /// </summary>
        ntMessage = 1
    }
}
