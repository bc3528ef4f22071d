using UnityEngine.Events;

namespace Components.Register
{
    /// <summary>
    /// 是否有效验证代理。
    /// </summary>
    /// <param name="text">需要验证的文本.</param>
    /// <param name="action">获得正确回调.</param>
    public delegate void CheckValidDelegate(string text, UnityAction<bool, string> action);

    /// <summary>
    /// 申请验证码代理。
    /// </summary>
    /// <param name="data">邮箱信息.</param>
    /// <param name="action">获得验证码后回调.</param>
    public delegate void TVerifyCodeDelegate(TCodeData data, UnityAction<bool, string> action);
}
