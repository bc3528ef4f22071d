/*
 * Holds a set of cards with its combination type and main card. The default constructor gives no
 * cards, an unknown type and an error main card. The one-array form asks AiCommon to classify the
 * cards. The follow form classifies them against the last play and marks the type unknown when
 * they cannot follow it.
 */
namespace ChinesePokerAI
{
    public class TCardsInfo
    {
        public TCardNo[] cards;
        public TCardCombination type;
        public TSSZUCardNo mainUCard;

        public TCardsInfo()
        {
            cards = new TCardNo[] { };
            type = TCardCombination.cbUnknown;
            mainUCard = TSSZUCardNo.ucError;
        }
        public TCardsInfo(TCardNo[] _cards)
        {
            cards = _cards;
            AiCommon.getCardsInfo(cards, out type, out mainUCard);
        }
        public TCardsInfo(TCardCombination lastPlayCardsType,
                          TSSZUCardNo lastPlayCardsMainUCard,
                          int lastPlayCardsCount,
                          TCardNo[] _cards)
        {
            cards = _cards;
            if (!AiCommon.isCanFollow(lastPlayCardsType,
                                 lastPlayCardsMainUCard,
                                 lastPlayCardsCount,
                                 _cards,
                                 out type,
                                 out mainUCard))
            {
                type = TCardCombination.cbUnknown;
            }
        }
    }
}
