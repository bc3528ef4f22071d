/*
 * One string constant tags the logon message, and the brackets are part of its value.
 */
namespace GameBase
{
    // 客户端发往服务器的消息类型。
    public class ChatServerMsgType
    {
        public const string chLogon = "<ch_Logon>";     // 登录
    }
}
