using GameBase;

namespace Components.CreateAvatar
{
    /// <summary>
    /// 声明创建Avatar监听接口。
    /// </summary>
    public interface ICreateAvatarListener
    {
        /// <summary>
        /// 创建完成。
        /// </summary>
        /// <param name="done">有效标记</param>
        /// <param name="info">角色信息</param>
        void OnCreateAvatarCompletion(bool done, TCharacterBase info);
    }
}
