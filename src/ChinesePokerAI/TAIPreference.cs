/*
 * Keys for the AI's preference values set through IAIPlayer.setPreference; entries run 0 to 17,
 * and prSize, 18, equals their count.
 */
namespace ChinesePokerAI
{
    // AI偏好。
    public enum TAIPreference
    {
        prPlaySingle = 0,
        prPlayPair = 1,
        prPlayTriple = 2,
        prPlayBomb = 3,
        prPlayStraight = 4,
        prPlayChopsticks = 5,
        prPlayTriples = 6,
        prPlayTripleOf = 7,
        prPlayFourOf = 8,
        prPlayTriplesOf = 9,
        prPlayMoreCards = 10,
        prPlaySkip = 11,
        prPerfect = 12,
        prLord = 13,
        prDouble = 14,
        prWinTimes = 15,
        prCooperate = 16,
        prRemember = 17,
        prSize = 18
    }
}
