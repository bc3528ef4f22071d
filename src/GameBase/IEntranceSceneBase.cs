/*
 * Base for entrance scenes: per-frame update with elapsed milliseconds, a delegate setter, and
 * delivery of the sign-in result.
 */
using GameBase;

namespace GameBase
{
    public interface IEntranceSceneBase
    {
        // 刷新界面。
        void update(long msElapsed);

        // 设置委托的EntranceScene。
        void setDelegateBase(IEntranceSceneBaseDelegate delegateBase);

        // 收到用户登陆信息反馈。
        void didReceiveSignInCompletion(TLoginResult result, string info);
    }
}
