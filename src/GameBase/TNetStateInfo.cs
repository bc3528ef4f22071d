/*
 * Pairs a network state with the message meant for the user, filling both fields in one
 * constructor call.
 */
namespace GameBase
{
    // 网络状态信息。
    public struct TNetStateInfo
    {
        public TNetState state;     // 状态
        public string info;         // 说明（出错时显示给用户）

        public TNetStateInfo(TNetState netState, string netInfo)
        {
            state = netState;
            info = netInfo;
        }
    }
}
