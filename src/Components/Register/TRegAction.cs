namespace Components.Register
{
    /// <summary>
    /// 声明类型。
    /// </summary>
    public enum TRegAction
    {
        /// <summary>
        /// 什么都不做。
        /// </summary>
        raNothing = 0,

        /// <summary>
        /// 自动登陆。
        /// </summary>
        raAutoLogin = 1
    }
}
