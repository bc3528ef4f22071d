using GameBase;
using ScripCardType;

namespace GameBase
{
    // 房间场景代理的扩展接口。
    public interface IRoomSceneDelegate
    {
        // 请求出牌。
        void requestOutCard(TScripCardNo no);

        // 请求聊天。
        void requestChat(string destName, string content);

        // 请求排队加入游戏房间。
        void requireQueueJoinRoom(bool isQuque);
    }
}
