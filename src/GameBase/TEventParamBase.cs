namespace GameBase
{
    // 事件动画的参数基类，各事件由此派生自己的参数
    public class TEventParamBase
    {
    }
}
