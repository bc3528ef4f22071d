/*
 * Translates a flat card number into its rank value through one static lookup table.
 */
namespace ChinesePokerAI
{
    public class CardsCommon
    {
        /// <summary>
        /// Index 0 gives ucError, and indices 1 to 52 run ucA through ucK four times, so 1, 14, 27
        /// and 40 all give ucA and 13 gives ucK. Index 53 gives ucB, 54 gives ucR, and any index
        /// above 54 throws.
        /// </summary>
        public static readonly TUCardNo[] cardNoToUCardNo = new TUCardNo[]
        {
            TUCardNo.ucError, TUCardNo.ucA, TUCardNo.uc2, TUCardNo.uc3, TUCardNo.uc4, TUCardNo.uc5, TUCardNo.uc6, TUCardNo.uc7, TUCardNo.uc8, TUCardNo.uc9, TUCardNo.ucT, TUCardNo.ucJ, TUCardNo.ucQ, TUCardNo.ucK,
            TUCardNo.ucA, TUCardNo.uc2, TUCardNo.uc3, TUCardNo.uc4, TUCardNo.uc5, TUCardNo.uc6, TUCardNo.uc7, TUCardNo.uc8, TUCardNo.uc9, TUCardNo.ucT, TUCardNo.ucJ, TUCardNo.ucQ, TUCardNo.ucK, 
            TUCardNo.ucA, TUCardNo.uc2, TUCardNo.uc3, TUCardNo.uc4, TUCardNo.uc5, TUCardNo.uc6, TUCardNo.uc7, TUCardNo.uc8, TUCardNo.uc9, TUCardNo.ucT, TUCardNo.ucJ, TUCardNo.ucQ, TUCardNo.ucK,
            TUCardNo.ucA, TUCardNo.uc2, TUCardNo.uc3, TUCardNo.uc4, TUCardNo.uc5, TUCardNo.uc6, TUCardNo.uc7, TUCardNo.uc8, TUCardNo.uc9, TUCardNo.ucT, TUCardNo.ucJ, TUCardNo.ucQ, TUCardNo.ucK, TUCardNo.ucB, TUCardNo.ucR
        };
    }
}
