/*
 * Card sort orders: none, value or point in either direction, count-based variants, and an SSZ
 * hand order.
 */
namespace CardSortUtility
{
    // 排序方式。
    public enum SortType
    {
        None = 0,
        ValueDesc = 1,
        ValueAsc = 2,
        PointDesc = 3,
        PointAsc = 4,
        CountValueDesc = 5,
        CountValueAsc = 6,
        CountPointDesc = 7,
        CountPointAsc = 8,
        SSZHandCard = 9
    }
}
