namespace GameBase
{
    // 网络IO的委托。
    public interface INetIODelegate
    {
        // 收到网络状态（连接成功、出错）。
        void didReceiveNetState(TNetStateInfo netStateInfo);
    }
}
