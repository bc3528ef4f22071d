/*
 * Suitless ranks ordered from 2 low through A high, then Y and Z; ucError is 0 and ucSize 16.
 */
namespace ChinesePokerAI
{
    // 不分花色的牌号。
    public enum TSSZUCardNo
    {
        ucError = 0,
        uc2 = 1,
        uc3 = 2,
        uc4 = 3,
        uc5 = 4,
        uc6 = 5,
        uc7 = 6,
        uc8 = 7,
        uc9 = 8,
        ucT = 9,
        ucJ = 10,
        ucQ = 11,
        ucK = 12,
        ucA = 13,
        ucY = 14,
        ucZ = 15,
        ucSize = 16
    }
}
