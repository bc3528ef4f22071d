using GameBase;

namespace Components.CreateAvatar
{
    /// <summary>
    /// 创建Avatar返回值。
    /// </summary>
    public struct TCreateAvatarResult
    {
        // 有效。
        public bool valid;

        // 创建好的Avatar。
        public TAvatarType avatar;

        // 错误反馈信息。
        // 当valid为false时才有效。
        public string feedback;
    }
}
