// Stand-in of the game server: the card rules of 碰胡子 as the client shows them. Cards 1..10 are the small
// 一..十, 11..20 the big 壹..拾 (0 = the card back). Eat shapes are numbered as the client's TEatType, hu types as
// its THuType, and a shape's cards come in the order of the client's CardHelper.EatTypeToCardList.
namespace GameServer;

public static class Rules
{
    public const int EtNull = -1, EtHead = 0, EtMiddle = 1, EtTrail = 2, EtHitchSingle = 3, EtHitchDouble = 4, Et2710 = 5;
    public const int HtNormal = 1, HtButt = 3, HtWei = 4, HtPao = 5, HtTi = 6, HtSingle = 7, HtEat2710 = 8,
        HtEatButt = 9, HtEatHead = 10, HtEatMiddle = 11, HtEatSingle = 12, HtEatTrail = 13;

    public static int Num(int c) => (c - 1) % 10 + 1;
    public static bool Big(int c) => c > 10;
    /// <summary>The same number in the other size.</summary>
    public static int Other(int c) => (c + 9) % 20 + 1;

    /// <summary>The three cards of eat shape e on card c, or null when c can't stand in that shape.</summary>
    public static int[] Shape(int c, int e)
    {
        int n = Num(c);
        switch (e)
        {
            case EtHead: return n <= 8 ? new[] { c, c + 1, c + 2 } : null;
            case EtMiddle: return n >= 2 && n <= 9 ? new[] { c - 1, c, c + 1 } : null;
            case EtTrail: return n >= 3 ? new[] { c - 2, c - 1, c } : null;
            case EtHitchSingle: return new[] { c, c, Other(c) };
            case EtHitchDouble: return new[] { Other(c), Other(c), c };
            case Et2710:
                if (n != 2 && n != 7 && n != 10) return null;
                int b = Big(c) ? 10 : 0;
                return new[] { 2 + b, 7 + b, 10 + b };
        }
        return null;
    }

    /// <summary>The shape's cards with one c taken out and put last: the order the client lays an eaten group.</summary>
    public static int[] Laid(int c, int e)
    {
        var list = Shape(c, e).ToList();
        list.Remove(c);
        list.Add(c);
        return list.ToArray();
    }

    public static int[] Counts(IEnumerable<int> cards)
    {
        var counts = new int[21];
        foreach (var c in cards) counts[c]++;
        return counts;
    }

    static bool Take(int[] counts, IEnumerable<int> cards)
    {
        var taken = new List<int>();
        foreach (var c in cards)
        {
            if (counts[c] == 0) { foreach (var t in taken) counts[t]++; return false; }
            counts[c]--;
            taken.Add(c);
        }
        return true;
    }

    static void Give(int[] counts, IEnumerable<int> cards) { foreach (var c in cards) counts[c]++; }

    /// <summary>
    /// The eat tree of a hand for card c (43 slots as the client reads them: slot 0 the eat shapes, slot e+1 the
    /// first bi after eat e, slot (e+1)*6+1+b the second bi after eat e and bi b). An eat takes two cards from the
    /// hand; while the hand still holds c, each bi lays a whole shape holding c from the hand. Empty when no eat.
    /// </summary>
    public static int[] EatTree(IEnumerable<int> hand, int c)
    {
        var tree = new int[43];
        var counts = Counts(hand);
        for (int e = 0; e <= 5; e++)
        {
            var shape = Shape(c, e);
            if (shape == null) continue;
            var need = shape.ToList();
            need.Remove(c);
            if (!Take(counts, need)) continue;
            bool ok = counts[c] == 0;
            if (!ok)
            {
                for (int b = 0; b <= 5; b++)
                {
                    var bi = Shape(c, b);
                    if (bi == null || !Take(counts, bi)) continue;
                    bool biOk = counts[c] == 0;
                    if (!biOk)
                    {
                        for (int b2 = 0; b2 <= 5; b2++)
                        {
                            var bi2 = Shape(c, b2);
                            if (bi2 == null || !Take(counts, bi2)) continue;
                            if (counts[c] == 0)
                            {
                                tree[(e + 1) * 6 + 1 + b] |= 1 << b2;
                                biOk = true;
                            }
                            Give(counts, bi2);
                        }
                    }
                    if (biOk)
                    {
                        tree[e + 1] |= 1 << b;
                        ok = true;
                    }
                    Give(counts, bi);
                }
            }
            if (ok) tree[0] |= 1 << e;
            Give(counts, need);
        }
        return tree;
    }

    /// <summary>The tree as the client parses it: two hex digits a slot, or "" when there is no eat.</summary>
    public static string TreeHex(int[] tree) =>
        tree[0] == 0 ? "" : string.Concat(tree.Select(t => t.ToString("X2")));

    /// <summary>Whether the answer (eat, first bi, second bi) is a path of the tree.</summary>
    public static bool TreeAllows(int[] tree, int e, int b1, int b2)
    {
        if (e < 0 || e > 5 || (tree[0] & 1 << e) == 0) return false;
        int s1 = tree[e + 1];
        if (s1 == 0) return b1 == EtNull && b2 == EtNull;
        if (b1 < 0 || b1 > 5 || (s1 & 1 << b1) == 0) return false;
        int s2 = tree[(e + 1) * 6 + 1 + b1];
        if (s2 == 0) return b2 == EtNull;
        return b2 >= 0 && b2 <= 5 && (s2 & 1 << b2) != 0;
    }

    /// <summary>
    /// Splits the cards wholly into sets of three (three alike, a run of one size, 二七十 of one size, or two of one
    /// size with one of the other), with one pair when the count leaves two over. Null when they don't split.
    /// </summary>
    public static List<int[]> Split(IEnumerable<int> cards)
    {
        var counts = Counts(cards);
        int total = counts.Sum();
        if (total % 3 == 1) return null;
        var groups = new List<int[]>();
        return Solve(counts, total % 3 == 2, groups) ? groups : null;
    }

    /// <summary>For cards that don't split wholly: the sets of three found from the lowest card up, the cards left
    /// over as one last group.</summary>
    public static List<int[]> SplitSome(IEnumerable<int> cards)
    {
        var counts = Counts(cards);
        var groups = new List<int[]>();
        var left = new List<int>();
        int x;
        while ((x = Array.FindIndex(counts, n => n > 0)) >= 0)
        {
            var tries = new List<int[]> { new[] { x, x, x } };
            if (Num(x) <= 8) tries.Add(new[] { x, x + 1, x + 2 });
            if (Num(x) == 2) tries.Add(Shape(x, Et2710));
            if (!Big(x)) { tries.Add(new[] { x, x, Other(x) }); tries.Add(new[] { x, Other(x), Other(x) }); }
            var g = tries.FirstOrDefault(t => Take(counts, t));
            if (g != null) groups.Add(g);
            else { counts[x]--; left.Add(x); }
        }
        if (left.Count > 0) groups.Add(left.ToArray());
        return groups;
    }

    static bool Solve(int[] counts, bool pairLeft, List<int[]> groups)
    {
        int x = Array.FindIndex(counts, n => n > 0);
        if (x < 0) return !pairLeft;
        var tries = new List<int[]> { new[] { x, x, x } };
        if (Num(x) <= 8) tries.Add(new[] { x, x + 1, x + 2 });
        if (Num(x) == 2) tries.Add(Shape(x, Et2710));
        if (!Big(x)) { tries.Add(new[] { x, x, Other(x) }); tries.Add(new[] { x, Other(x), Other(x) }); }
        if (pairLeft) tries.Add(new[] { x, x });
        foreach (var g in tries)
        {
            if (!Take(counts, g)) continue;
            groups.Add(g);
            if (Solve(counts, pairLeft && g.Length == 3, groups)) return true;
            groups.RemoveAt(groups.Count - 1);
            Give(counts, g);
        }
        return false;
    }

    /// <summary>Hu-xi of a group held in the hand at a win: three alike 3/6, 一二三 and 二七十 3/6 (small/big).</summary>
    public static int HandGroupHuXi(int[] g)
    {
        if (g.Length != 3) return 0;
        bool big = g.All(Big), small = !g.Any(Big);
        if (!big && !small) return 0;
        var nums = g.Select(Num).OrderBy(n => n).ToArray();
        bool alike = nums[0] == nums[2];
        bool special = (nums[0] == 1 && nums[1] == 2 && nums[2] == 3) || (nums[0] == 2 && nums[1] == 7 && nums[2] == 10);
        return alike || special ? (big ? 6 : 3) : 0;
    }

    /// <summary>The group of a split that holds the winning card, put in the client's order, and its hu type.</summary>
    public static (int[] Group, int HuType) WinGroup(List<int[]> groups, int c)
    {
        foreach (var g in groups.Where(g => g.Contains(c)))
        {
            if (g.Length == 2) return (g, HtSingle);
            if (g.All(x => x == c)) return (g, HtButt);
            for (int e = 0; e <= 5; e++)
            {
                var s = Shape(c, e);
                if (s != null && s.OrderBy(v => v).SequenceEqual(g.OrderBy(v => v)))
                    return (s, e switch
                    {
                        EtHead => HtEatHead, EtMiddle => HtEatMiddle, EtTrail => HtEatTrail,
                        EtHitchSingle => HtEatSingle, EtHitchDouble => HtEatButt, _ => HtEat2710
                    });
            }
        }
        return (null, HtNormal);
    }

    public static string GroupName(int[] g)
    {
        if (g.Length == 2) return "将";
        if (g.Length != 3) return "散";
        var nums = g.Select(Num).OrderBy(n => n).ToArray();
        if (nums[0] == nums[2]) return g.All(x => x == g[0]) ? "坎" : "绞";
        if (nums[0] == 2 && nums[1] == 7 && nums[2] == 10) return "二七十";
        return "顺";
    }
}
