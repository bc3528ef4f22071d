namespace GameBase
{
    // 性别。服务器以整数发送（0 女，1 男）。
    public enum TSex
    {
        sxFemale = 0,       // 女
        sxMale = 1,         // 男
        sxUnknown = 2,      // 未知

        // 注册页面用的名字，与上面同值（注册时以整数发给服务器）。
        raFemale = sxFemale,
        raMale = sxMale
    }
}
