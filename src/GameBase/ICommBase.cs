using GameBase;

namespace GameBase
{
    // 网络中心的公共接口。
    public interface ICommBase : INetIODelegate
    {
        // 网络控制器。
        CardNetClient netCtrl { get; }

        // 初始化网络中心。
        void initComm(CardNetClient netCtrl,
                      DispatchMessage dispatcher,
                      bool isNeedNet,
                      bool isClearDispatcher = true);

        // 连接到服务器。
        bool connectComm(string hostName, int port);

        // 增加一个超级区块计数。
        void retainSuperBlockCount();

        // 减少一个超级区块计数。
        void releaseSuperBlockCount();

        // 增加通信通道的区块计数。
        void RetainBlockCount(DispatchMessage.TChannel channel);

        // 减少通信通道的区块计数。
        void ReleaseBlockCount(DispatchMessage.TChannel channel);

        // 关闭网络中心。
        void closeComm();

        // 禁用网络中心，暂时不能再发送请求了。
        void disableComm(bool isClosed);

        // 每一帧的刷新。
        void update(long msElapsed);
    }
}
