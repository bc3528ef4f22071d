namespace GameBase
{
    // 网络IO的基接口。
    public interface INetIOBase
    {
        // 链接服务器。
        bool connect(string hostName, int port);

        // 发送数据。
        bool sendData(byte[] data);

        // 读取数据。
        bool readData(ref byte[] data);

        // 关闭连接。
        void close();

        // 掌控状态。
        void processState(TNetStateInfo netStateInfo);

        // 发送网络中心委托。
        void setNetIODelegate(INetIODelegate ioDelegate);

        // 是否连接。
        bool connected { get; }

        // 是否可读。
        bool canRead { get; }
    }
}
