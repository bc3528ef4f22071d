/*
 * Server answer to avatar creation: id, type and a long val_time.
 */
namespace Components.CreateAvatar
{
    /// <summary>
    /// 创建Avatar的服务器应答。
    /// </summary>
    public struct TCreateAvatarResponse
    {
        public string id;

        public string type;

        public long val_time;
    }
}
