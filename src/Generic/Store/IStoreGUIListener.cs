namespace Generic.Store
{
    // 商店界面把用户操作交付给它的监听者。
    public interface IStoreGUIListener
    {
        // 当cell有hover发生变化, hover能先于selected发生。
        void OnCellHoverChanged(int index, int prevIndex);

        // 当cell selected发生变化；index为-1表示取消选中。
        void OnCellSelectedChanged(int index);

        // 当显示的分类发生变化。
        void OnShowIndexChanged(int showIndex);

        // 请求购买商品。
        void RequestToBuyProduct(string productIdentifer);
    }
}
