namespace ModelBase
{
    // 游戏场景回调控制器的基接口：锁定/解锁消息派发。
    public interface IGameSceneBaseDelegate
    {
        // 锁定全部消息派发。
        void RetainSuperBlockCount();

        // 解除全部消息派发的锁定。
        void ReleaseSuperBlockCount();
    }
}
