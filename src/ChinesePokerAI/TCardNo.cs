/*
 * Gives each card a number: 0 for the back, 1 to 52 for suited cards in club, diamond, heart,
 * spade order with ace to king in each, and 53 and 54 for the jokers.
 */
namespace ChinesePokerAI
{
    // 牌号。
    public enum TCardNo
    {
        crBack = 0,
        /// <summary>
        /// Suited value is 13 × suit index (club 0 to spade 3) + rank (ace 1 to king 13); for
        /// example, heart 7 is 13×2+7 = 33.
        /// </summary>
        crClub_A = 1,
        crClub_2 = 2,
        crClub_3 = 3,
        crClub_4 = 4,
        crClub_5 = 5,
        crClub_6 = 6,
        crClub_7 = 7,
        crClub_8 = 8,
        crClub_9 = 9,
        crClub_T = 10,
        crClub_J = 11,
        crClub_Q = 12,
        crClub_K = 13,
        crDiamond_A = 14,
        crDiamond_2 = 15,
        crDiamond_3 = 16,
        crDiamond_4 = 17,
        crDiamond_5 = 18,
        crDiamond_6 = 19,
        crDiamond_7 = 20,
        crDiamond_8 = 21,
        crDiamond_9 = 22,
        crDiamond_T = 23,
        crDiamond_J = 24,
        crDiamond_Q = 25,
        crDiamond_K = 26,
        crHeart_A = 27,
        crHeart_2 = 28,
        crHeart_3 = 29,
        crHeart_4 = 30,
        crHeart_5 = 31,
        crHeart_6 = 32,
        crHeart_7 = 33,
        crHeart_8 = 34,
        crHeart_9 = 35,
        crHeart_T = 36,
        crHeart_J = 37,
        crHeart_Q = 38,
        crHeart_K = 39,
        crSpade_A = 40,
        crSpade_2 = 41,
        crSpade_3 = 42,
        crSpade_4 = 43,
        crSpade_5 = 44,
        crSpade_6 = 45,
        crSpade_7 = 46,
        crSpade_8 = 47,
        crSpade_9 = 48,
        crSpade_T = 49,
        crSpade_J = 50,
        crSpade_Q = 51,
        crSpade_K = 52,
        /// <summary>
        /// Jokers sit after the 52 suited cards and fall outside that formula.
        /// </summary>
        crBlackJoker = 53,
        crRedJoker = 54
    }
}
