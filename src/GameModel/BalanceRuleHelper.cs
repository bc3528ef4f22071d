/*
 * Works out each seat's money and point change for a settled hand from a TTableHuXi record. The
 * seat at ToSeatIndex is the winner, seats listed in FromSeatIndex are losers, and all others get
 * zero. The winner is checked first, so it takes priority if a seat appears in both.
 */
using System.Linq;

namespace GameModel
{
    public class BalanceRuleHelper
    {
        static readonly int csMaxLoserCount = 3;

        /// <summary>
        /// A null loser list means no seat loses; the Length access in the public methods is
        /// reached only after this returns true.
        /// </summary>
        static bool IsLoser(int seatIndex, int[] loserSeatindex)
        {
            if (loserSeatindex == null)
            {
                return false;
            }

            return loserSeatindex.Contains(seatIndex);
        }

        static bool IsWinner(int seatIndex, int winnerSeatIndex)
        {
            return seatIndex == winnerSeatIndex;
        }

        /// <summary>
        /// The winner always receives three times the base, whatever the loser count.
        /// </summary>
        static int WinnerChangeMoney(int changeMoney)
        {
            return changeMoney * csMaxLoserCount;
        }

        static int WinnerChangePoint(int changePoint)
        {
            return changePoint * csMaxLoserCount;
        }

        static int LoserChangeMoney(int changeMoney, int loserCount)
        {
            int multiple = GetLoserMultiple(loserCount);
            return changeMoney * multiple;
        }

        static int LoserChangePoint(int changePoint, int loserCount)
        {
            int multiple = GetLoserMultiple(loserCount);
            return changePoint * multiple;
        }

        /// <summary>
        /// All three losers pay the base each; fewer pay triple. Example with Money 10: three
        /// losers pay -10 each and the winner gets +30; one loser pays -30 and the winner gets +30.
        /// </summary>
        public static int GetLoserMultiple(int loserCount)
        {
            return loserCount == csMaxLoserCount ? 1 : csMaxLoserCount;
        }

        public static int PlayerChangeMoney(int seatIndex, TTableHuXi data)
        {
            if (IsWinner(seatIndex, data.ToSeatIndex))
            {
                return WinnerChangeMoney(data.Money);
            }

            if (IsLoser(seatIndex, data.FromSeatIndex))
            {
                return -1 * LoserChangeMoney(data.Money, data.FromSeatIndex.Length);
            }

            return 0;
        }

        public static int PlayerChangePoint(int seatIndex, TTableHuXi data)
        {
            if (IsWinner(seatIndex, data.ToSeatIndex))
            {
                return WinnerChangePoint(data.HuXiCount);
            }

            if (IsLoser(seatIndex, data.FromSeatIndex))
            {
                return -1 * LoserChangePoint(data.HuXiCount, data.FromSeatIndex.Length);
            }

            return 0;
        }

        /// <summary>
        /// True only when all three of the other seats pay.
        /// </summary>
        public static bool IsMoHu(int loserCount)
        {
            return loserCount == csMaxLoserCount;
        }

        /// <summary>
        /// True only when exactly one seat pays and it is this seat.
        /// </summary>
        public static bool IsDianPao(int seatIndex, int[] loserIndexs)
        {
            return loserIndexs.Length == 1 && loserIndexs.Contains(seatIndex);
        }
    }
}
