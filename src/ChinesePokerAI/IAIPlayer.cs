/*
 * Contract for a computer card player: setters tune its seed, level, preferences, allowed
 * combinations and pass rule; receive calls feed it the game start, marker card, deals, every
 * seat's plays and round and game ends; and requirePlayCards asks for its next play.
 */
namespace ChinesePokerAI
{
    // AI玩家接口。
    public interface IAIPlayer
    {
        void setRandom(int randomSeed);

        void setLevel(float level);

        float getLevel();

        void setPreference(TAIPreference preference, float value);

        float getPreference(TAIPreference preference);

        void clearPreferences();

        void setAllowedCombinationSet(int combinationSet);

        int getAllowedCombinationSet();

        void setAllowedPlayCard(TCanPlayCard isCanPlayCard);

        TCanPlayCard getAllowedPlayCard();

        void receiveGameStart(int selfSeatIndex);

        void receiveMarkerCard(int markerCardSeatIndex, TCardNo markerCard);

        void receiveDealCards(int seatIndex, TCardNo[] dealCards);

        int getHandCardsCount();

        TCardNo[] requirePlayCards();

        void receivePlayCards(int seatIndex, TCardNo[] playCards, bool isBombExploded);

        void receiveRoundEnd(int winnerSeatIndex);

        void receiveGameEnd();
    }
}
