namespace Components
{
    // 消息窗口按钮类型。
    public enum ConfirmationBoxButtons
    {
        // 是 和 否 按钮。
        YesNo,

        // 只有是按钮。
        Yes
    }
}
