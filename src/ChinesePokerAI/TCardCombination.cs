/*
 * Combination kinds as distinct single bits, so several can be OR-ed into one int; cbAll, -1, has
 * every bit set, and cbSize counts the sixteen flag entries.
 */
namespace ChinesePokerAI
{
    // 牌型组合。
    public enum TCardCombination
    {
        cbUnknown = 0,
        cbSingle = 1,
        cbPair = 2,
        cbTriple = 4,
        cbBomb = 8,
        cbRocket = 16,
        cbStraight = 32,
        cbChopsticks = 64,
        cbTriples = 128,
        cbTripleOfSingle = 256,
        cbTripleOfPair = 512,
        cbFourOfTowSingle = 1024,
        cbFourOfTowPair = 2048,
        cbTriplesOfSingle = 4096,
        cbTriplesOfPair = 8192,
        cbFourOfThree = 16384,
        cbTriplesOfWing = 32768,
        cbAll = -1,
        cbSize = 16
    }
}
