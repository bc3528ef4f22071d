namespace GameBase
{
    // 兑换商店购买道具（buy-props）的结果；props 由客户端按购买的道具Id填入。
    [System.Reflection.ObfuscationAttribute(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TBuyPropsResult
    {
        // 买到的道具。
        public TPropsItem props = null;
    }
}
