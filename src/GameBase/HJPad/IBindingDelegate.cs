namespace GameBase.HJPad
{
    // 设备绑定的结果委托。
    public interface IBindingDelegate
    {
        // 收到绑定信息。
        void didReceiveBindingInfo(string userName, string password, bool isValid, TBindingInfo bindingInfo, string errorString);

        // 绑定完成。
        void didReceiveBindingCompletion(string userName, string password, bool isSucc, int returnMoney, string errorString);

        // 收到绑定状态。
        void didReceiveBindingState(string userName, string password, TBindingStateInfo stateInfo, string errorString);
    }
}
