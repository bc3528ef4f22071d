namespace GameBase.HJPad
{
    // 设备绑定状态。
    public enum TBindingState
    {
    }
}
