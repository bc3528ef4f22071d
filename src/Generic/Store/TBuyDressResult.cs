using GameBase;

namespace Generic.Store
{
    // 购买服饰的结果。
    public struct TBuyDressResult
    {
        // 是否购买成功。
        public bool valid;

        // 服务器返回的信息或错误信息。
        public string feedback;

        // 买到的换装项（剩余时间为毫秒）。
        public TAvatarItem item;

        // 剩余的悟性。
        public long remainMoney;
    }
}
