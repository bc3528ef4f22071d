namespace CardSortUtility
{
    // 可排序的牌。
    public interface ICard
    {
        // 牌值。
        int Value { get; }

        // 牌点数。
        int Point { get; }
    }
}
