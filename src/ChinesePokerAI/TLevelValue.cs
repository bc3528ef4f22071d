/*
 * AI levels from 80 to 120 in steps of 10, with medium at 100.
 */
namespace ChinesePokerAI
{
    // AI级别数值。
    public enum TLevelValue
    {
        kAILevel_beginner = 80,
        kAILevel_low = 90,
        kAILevel_medium = 100,
        kAILevel_high = 110,
        kAILevel_super = 120
    }
}
