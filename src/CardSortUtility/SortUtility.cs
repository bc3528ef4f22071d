/*
 * Orders lists of any ICard type by a strategy chosen with a SortType value, and creates one
 * strategy instance per SortType the first time it is asked for, then reuses it. Sort gets the
 * strategy through GetSortMethod and calls its Sort. The comparer strategies sort the list passed
 * in, in place, and return that same list. The count strategies count cards by a key (Point or
 * Value), repeatedly take the group with the best count and key, and copy its cards into a new
 * list. CardSort and ScripListSort fix the card type.
 */
using System.Collections.Generic;
using ChinesePokerAI;

namespace CardSortUtility
{
    /// <summary>
    /// Static fields of a generic class belong to each closed type, so
    /// SortUtility&lt;CardSpriteBase&gt; and SortUtility&lt;CardListSprite&gt; each keep their own
    /// strategy cache.
    /// </summary>
    public class SortUtility<T> where T : ICard
    {
        public interface ISortMethod
        {
            /// <summary>
            /// Depending on the strategy, the returned list is either the input sorted in place or
            /// a new list, so callers must use the return value rather than the argument.
            /// </summary>
            List<T> Sort(List<T> list);

            /**
             *  返回 List<T>.Sort 所需的依据, 又称"比较两个元素". 
             * 
             *  @param0, x 同 List<T>.Sort 
             *  @param1, y 同 List<T>.Sort
             *  @return 同 List<T>.Sort 
             */
            int Compare(T x, T y);
        }
        /// <summary>
        /// Fallback strategy for SortType values the switch does not list: Compare calls every pair
        /// equal and Sort returns the input list untouched. The count strategies also derive from
        /// it and replace Sort.
        /// </summary>
        private class SortMethodBase : ISortMethod
        {    
            public virtual int Compare(T x, T y)
            {
                return 0;
            }

            public virtual List<T> Sort(List<T> list)
            {
                return list;
            }
        }
        /**
         *  按面值升序
         */
        private class ValueAsc : ISortMethod
        {
            public virtual int Compare(T x, T y)
            {
                return x.Value.CompareTo(y.Value);
            }

            public virtual List<T> Sort(List<T> list)
            {
                // List<T>.Sort is not stable, so cards that compare equal may swap places. Passing
                // the virtual Compare lets the subclasses change the order without overriding
                // Sort.
                list.Sort(Compare);
                return list;
            }
        }

        /**
         *  按面值降序
         */
        private class ValueDesc : ValueAsc
        {
            /// <summary>
            /// Inherits Sort from ValueAsc, so negating the comparison is enough to reverse the
            /// whole ordering.
            /// </summary>
            public override int Compare(T x, T y)
            {
                return -base.Compare(x, y);
            }
        }

        /**
         *  按牌力降序, 牌力相同按面值
         */
        private class PointDesc : ValueDesc
        {
            /// <summary>
            /// Higher Point comes first, and when Points are equal the higher Value comes first.
            /// Example: x.Point 3 and y.Point 5 give 5.CompareTo(3) &gt; 0, so y is placed before
            /// x.
            /// </summary>
            public override int Compare(T x, T y)
            {
                int diff;

                //比较点数
                int remindYPoint = y.Point;
                // Comparing y against x, not x against y, is what makes the order descending.
                diff = remindYPoint.CompareTo(x.Point);
                if (diff == 0)
                {
                    //比较牌值
                    return y.Value.CompareTo(x.Value);
                }
                else
                    return diff;
            }
        }

        /**
         *  按牌力升序, 牌力相同按面值
         */
        private class PointAsc : PointDesc
        {
            public override int Compare(T x, T y)
            {
                // Negating the whole result also reverses the tie-break, so both Point and Value
                // become ascending.
                return -base.Compare(x, y);
            }

        }

        private class CountPointDesc : SortMethodBase
        {
            public override List<T> Sort(List<T> cards)
            {
                // Cards are copied into a new list, so the input list keeps its order.
                List<T> listReturn = new List<T>(cards.Count);
                // Maps each key from CompareKey to the number of cards that have it.
                Dictionary<int, int> dicCounter = new Dictionary<int, int>();      //统计计数器, 键值为点数
                foreach (T card in cards)
                {
                    int point = CompareKey(card);

                    if (dicCounter.ContainsKey(point))
                        dicCounter[point]++;
                    else
                        dicCounter.Add(point, 1); ;
                }

                // Each pass removes one key, so the loop runs once per distinct key.
                while (dicCounter.Count > 0)
                {
                    //获取最前面的牌
                    KeyValuePair<int, int> frontKvp = new KeyValuePair<int, int>(0, 0);

                    // The (0,0) start value loses to any real entry, because every counted key has
                    // a count of at least 1.
                    IEnumerator<KeyValuePair<int, int>> emumerator = dicCounter.GetEnumerator();

                    while (emumerator.MoveNext())
                    {
                        KeyValuePair<int, int> kvp = emumerator.Current;

                        if (IsFront(kvp, frontKvp))
                            frontKvp = kvp;
                    }                   //找出最优先牌
                    // A second scan of the input gathers every card with the chosen key, keeping
                    // their input order inside the group.
                    foreach (T card in cards)
                    {
                        int p = CompareKey(card);
                        if (p == frontKvp.Key)
                        {
                            listReturn.Add(card);
                        }
                    }                   //解析对应牌添加到牌表
                    // Removing the chosen key lets the next pass pick the next-best group and
                    // guarantees the loop ends.
                    dicCounter.Remove(frontKvp.Key);
                }                       //算法取数

                return listReturn;
            }

            /**
             *  判定两个键的优先关系, 默认为数量多优先, 数量相同点数高优先
             */
            protected virtual bool IsFront(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
            {
                // && binds tighter than ||, so this means a higher count wins, or an equal count
                // with the higher key. Example: counts {7:2, 4:2, 9:1} give the 7s, then the 4s,
                // then the 9.
                return a.Value > b.Value||a.Value==b.Value&&a.Key>b.Key;
            }

            /**
             *  计数字典的key
             */
            protected virtual int CompareKey(T card)
            {
                return card.Point;
            }
        }

        /**
         *  按牌组数量降序, 数量相同按点数升序
         */
        private class CountPointAsc : CountPointDesc
        {
            protected override bool IsFront(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
            {
                // Same count rule, but on a tie the lower key wins: {7:2, 4:2} now puts the 4s
                // first.
                return  a.Value > b.Value || a.Value == b.Value && a.Key < b.Key;
            }
        }

        /**
         *  按牌组数量降序, 数量相同按面值升序
         */
        private class CountValueAsc : CountPointAsc
        {
            protected override int CompareKey(T card)
            {
                // Groups by Value and, through CountPointAsc, breaks ties by the lower Value.
                return card.Value;
            }
        }

        /**
         *  按牌组数量降序, 数量相同按面值降序
         */
        private class CountValueDesc : CountPointDesc
        {
            protected override int CompareKey(T card)
            {
                // Groups by Value and, through CountPointDesc, breaks ties by the higher Value.
                return card.Value;
            }
        }
        
        /**
         *  手牌排序, A2345最小顺时把A移到末尾
         * */
        private class SSZHandCard : CountPointDesc
        {
            public override List<T> Sort(List<T> cards)
            {
                List<T> list = base.Sort(cards);
                // Only a five-card result whose mapped ranks read A,5,4,3,2 is changed. It becomes
                // 5,4,3,2,A.
                if (list.Count == 5)
                    if (AiCommon.cardNoToUCardNo[list[0].Value] == TSSZUCardNo.ucA)
                        if (AiCommon.cardNoToUCardNo[list[1].Value] == TSSZUCardNo.uc5)
                            if (AiCommon.cardNoToUCardNo[list[2].Value] == TSSZUCardNo.uc4)
                                if (AiCommon.cardNoToUCardNo[list[3].Value] == TSSZUCardNo.uc3)
                                    if (AiCommon.cardNoToUCardNo[list[4].Value] == TSSZUCardNo.uc2)
                                    {
                                        // Appending before RemoveAt(0) matters: removing first
                                        // would shift the 5 into index 0, and that card would be
                                        // appended instead of the ace.
                                        list.Add(list[0]);
                                        list.RemoveAt(0);
                                    }
                return list;
            }
        }

        /// <summary>
        /// The shown strategies have no fields, so one shared instance per SortType can serve every
        /// caller.
        /// </summary>
        private static Dictionary<SortType, ISortMethod> s_SortMethods = new Dictionary<SortType, ISortMethod>();

        /**
         *  根据sortType获取排序后的cards列表
         */
        public static List<T> Sort(List<T> cards, SortType sortType)
        {
            return GetSortMethod(sortType).Sort(cards);
        }

        /**
         *  根据sortType返回对应的ISortMethod
         */
        public static ISortMethod GetSortMethod(SortType sortType)
        {
            if (s_SortMethods.ContainsKey(sortType))
                return s_SortMethods[sortType];

            ISortMethod sort = null;

            switch (sortType)
            {
                case SortType.ValueDesc:
                    sort = new ValueDesc();
                    break;
                case SortType.ValueAsc:
                    sort = new ValueAsc();
                    break;
                case SortType.PointDesc:
                    sort = new PointDesc();
                    break;
                case SortType.PointAsc:
                    sort = new PointAsc();
                    break;
                case SortType.CountValueDesc:
                    sort = new CountValueDesc();
                    break;
                case SortType.CountValueAsc:
                    sort = new CountValueAsc();
                    break;
                case SortType.CountPointDesc:
                    sort = new CountPointDesc();
                    break;
                case SortType.CountPointAsc:
                    sort = new CountPointAsc();
                    break;
                case SortType.SSZHandCard:
                    sort = new SSZHandCard();
                    break;
                // Unknown SortType values get the pass-through strategy, and it is cached like the
                // others.
                default:
                    sort = new SortMethodBase();
                    break;
            }

            // Reached only on a cache miss, so each SortType key is added once.
            s_SortMethods.Add(sortType, sort);
            return sort;
        }
    }

    public class CardSort : SortUtility<CardSpriteBase>
    {
    }

    public class ScripListSort : SortUtility<CardListSprite>
    {   
    }
}
