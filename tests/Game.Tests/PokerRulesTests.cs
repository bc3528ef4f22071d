/*
 * Tests the card rules engine and the sort utility through their public calls only. Test hands are
 * built from plain ranks, and each assertion checks a rule: how a play is classified, which plays
 * may follow it, whether leads are unique and map back to real cards, whether the counts overload
 * changes its input, and how the sort orders work.
 */
using ChinesePokerAI;
using CardSortUtility;

namespace Game.Tests;

/// <summary>J27: the poker rules engine (ChinesePokerAI) and CardSortUtility, through their calls.</summary>
public class PokerRulesTests
{
    // rank: A=1, 2=2 … K=13; a hand takes the next suit for each repeat of a rank
    static TCardNo[] Hand(params int[] ranks)
    {
        // Counts how often each rank has appeared so far, so that a repeated rank moves to the
        // next suit block of 13.
        var used = new Dictionary<int, int>();
        // Each card is numbered suit*13 + rank. For example, Hand(5, 5, 5, 9) gives 5, 18, 31 and
        // 9.
        return ranks.Select(r => { used.TryGetValue(r, out int s); used[r] = s + 1; return (TCardNo)(s * 13 + r); }).ToArray();
    }

    [Fact]
    public void Classify_Follow_ListLeads_BackToRealCards()
    {
        var play = new TCardsInfo(Hand(5, 5, 5, 9));
        Assert.Equal(TCardCombination.cbTripleOfSingle, play.type);
        Assert.Equal(TSSZUCardNo.uc5, play.mainUCard);
        // Following with the same type, main card and length of 4: a triple of 7s with a single is
        // a valid follow, but a triple of 4s below the 5s classifies as cbUnknown.
        Assert.NotEqual(TCardCombination.cbUnknown, new TCardsInfo(play.type, play.mainUCard, 4, Hand(7, 7, 7, 3)).type);
        Assert.Equal(TCardCombination.cbUnknown, new TCardsInfo(play.type, play.mainUCard, 4, Hand(4, 4, 4, 3)).type);

        var hand = Hand(2, 2, 2, 3, 3, 3, 4, 5, 6, 7, 9, 9, 10, 10);
        var leads = AiCommon.getAllCanPlayCards(hand);
        Assert.NotEmpty(leads);
        var seen = new HashSet<string>();
        // Every lead has to map back to cards really in the hand, keep its type once mapped,
        // appear only once (keyed by type plus sorted ranks), and contain no 2 if it is a
        // straight.
        foreach (var lead in leads)
        {
            var cards = AiCommon.toCardNos(lead.getUCards(), hand);
            Assert.NotNull(cards);
            Assert.Equal(lead.type, new TCardsInfo(cards).type);
            Assert.True(seen.Add(lead.type + ":" + string.Join(",", lead.getUCards().OrderBy(u => u))), "offered twice: " + lead);
            if (lead.type == TCardCombination.cbStraight)
                Assert.DoesNotContain(TSSZUCardNo.uc2, lead.getUCards());
        }
    }

    [Fact]
    public void PlaneOfThreeTriples_IsFollowedAtTheLastPlaysLength()
    {
        var last = new TCardsInfo(Hand(3, 3, 3, 4, 4, 4, 5, 5, 5, 8, 9, 10));
        // The last play is 12 cards long: three triples plus three singles. Every offered follow
        // must match that length.
        var follows = AiCommon.getAllCanFollowPlayCards(last.type, last.mainUCard, 12, Hand(4, 4, 4, 5, 5, 5, 6, 6, 6, 7, 8, 9, 13));
        Assert.NotEmpty(follows);
        Assert.All(follows, f => Assert.Equal(12, f.getUCards().Length));
    }

    [Fact]
    public void CountsOverload_LeavesCallersArray_AndRankLettersFollowRankOrder()
    {
        byte[] counts = AiCommon.counTPDKUCardNos(Hand(5, 5, 5, 9));
        var before = (byte[])counts.Clone();
        // This takes the same call twice and compares the array in between, which shows that the
        // counts overload reads the caller's array without changing it.
        Assert.True(AiCommon.getIsHaveCanFollowPlayCards(TCardCombination.cbTripleOfSingle, TSSZUCardNo.uc4, 4, counts, 4, -1));
        Assert.Equal(before, counts);
        Assert.True(AiCommon.getIsHaveCanFollowPlayCards(TCardCombination.cbTripleOfSingle, TSSZUCardNo.uc4, 4, counts, 4, -1));

        Assert.Equal("32A", $"{AiUnits.ucardNoToChar(TSSZUCardNo.uc3)}{AiUnits.ucardNoToChar(TSSZUCardNo.uc2)}{AiUnits.ucardNoToChar(TSSZUCardNo.ucA)}");
    }

    /// <summary>
    /// A minimal ICard, so that SortUtility can be fed chosen values and points.
    /// </summary>
    record Card(int Value, int Point) : ICard;

    [Fact]
    public void SortUtility_CountThenPoint_AndA5432MovesTheAce()
    {
        var cards = new List<Card> { new(1, 1), new(9, 9), new(22, 9), new(5, 5) };
        // The two cards with point 9 come first because their count is 2. The cards with counts of
        // 1 follow by point: 5, then 1.
        Assert.Equal(new[] { 9, 9, 5, 1 }, SortUtility<Card>.Sort(cards, SortType.CountPointDesc).Select(c => c.Point));
        var a5432 = new List<Card> { new(1, 14), new(5, 5), new(4, 4), new(3, 3), new(2, 2) };
        // The ace carries point 14 but is moved to the end in A-5-4-3-2, giving values 5, 4, 3, 2,
        // 1.
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }, SortUtility<Card>.Sort(a5432, SortType.SSZHandCard).Select(c => c.Value));
    }
}
