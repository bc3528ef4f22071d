/*
 * Suitless ranks from 3 up to A, then 2 above A, then B and R; ucError is 0 and ucSize 16.
 */
namespace ChinesePokerAI
{
    // 不分花色的牌号。
    public enum TUCardNo
    {
        ucError = 0,
        uc3 = 1,
        uc4 = 2,
        uc5 = 3,
        uc6 = 4,
        uc7 = 5,
        uc8 = 6,
        uc9 = 7,
        ucT = 8,
        ucJ = 9,
        ucQ = 10,
        ucK = 11,
        ucA = 12,
        uc2 = 13,
        ucB = 14,
        ucR = 15,
        ucSize = 16
    }
}
