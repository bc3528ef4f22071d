namespace GameBase
{
    // 登录结果。
    public enum TLoginResult
    {
        lrNone = 0,             // 未登录
        lrLogging,              // 正在登录
        lrSuccess,              // 登录成功
        lrEmptyAvatar,          // 需要创建形象
        lrUnregister,           // 未注册
        lrMustResetPassword,    // 必须重置密码
        lrTimeOut,              // 超时
        lrNetError,             // 网络错误
        lrUnknownError          // 未知错误
    }
}
