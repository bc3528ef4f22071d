// Stand-in of the game server: one room of four seats, the signed-in player and three computer seats, playing
// hands of 碰胡子. The hand runs on its own task; the player's answers reach it through an inbox.
using System.Threading.Channels;

namespace GameServer;

public class Meld
{
    public string Kind;     // 吃 比 碰 坎 偎 跑 提
    public int Card;
    public int[] Cards;     // in the order the client lays them
    public bool Hidden;     // 坎 and 偎 lie face down

    public int HuXi
    {
        get
        {
            bool big = Rules.Big(Card);
            return Kind switch
            {
                "碰" => big ? 3 : 1,
                "坎" or "偎" => big ? 6 : 3,
                "跑" => big ? 9 : 6,
                "提" => big ? 12 : 9,
                _ => Rules.HandGroupHuXi(Cards)
            };
        }
    }
}

public class Table
{
    /// <summary>Pause after each message the client animates (ms); 0 for tests.</summary>
    public static int PauseMs = 200;
    /// <summary>Time the player has to answer an offer (eat/peng/win/cancel), sent in &lt;sg_Begin_Play&gt;.</summary>
    public static int ActionMs = 15000;
    /// <summary>Time the player has to discard before auto-play takes over.</summary>
    public static int HitMs = 20000;
    public static int? Seed;
    public const int HandSize = 14, Tax = 5, BaseScore = 10, CapTun = 20;
    public static readonly List<Table> All = new();
    static int s_NextRoom = 1001, s_NextGame = 1;

    readonly Session m_Player;
    readonly Hall m_Hall;
    readonly Random m_Rnd;
    readonly Channel<(string Tag, List<string> Fields)> m_Inbox = Channel.CreateUnbounded<(string, List<string>)>();
    readonly CancellationTokenSource m_Stop = new();

    public readonly string Room;
    public readonly int PlayerSeat;
    public readonly string[] Names = new string[4];
    readonly long[] m_Chips = new long[4];
    public bool Closed { get; private set; }
    public bool Playing { get; private set; }
    public volatile bool AutoPlay;
    /// <summary>Console: the player is offered a win on the next card shown.</summary>
    public volatile bool WinOffer;
    /// <summary>Console: the next hand's opening is sent as a replay between &lt;sg_Pai_Pu&gt; Start and End.</summary>
    public volatile bool ReplayNext;
    /// <summary>Console: the stock runs out at the next draw (荒庄).</summary>
    public volatile bool DrawnNext;
    public string LastWin = "";

    // the hand
    List<int> m_Stock;
    readonly List<int>[] m_Hands = new List<int>[4];
    readonly List<Meld>[] m_Melds = new List<Meld>[4];
    int m_Dealer = -1, m_ActionKey;

    public Table(Session player, Hall hall)
    {
        m_Player = player;
        m_Hall = hall;
        m_Rnd = Seed.HasValue ? new Random(Seed.Value) : new Random();
        Room = "R" + s_NextRoom++;
        PlayerSeat = 0;
        for (int s = 0; s < 4; s++)
        {
            Names[s] = s == PlayerSeat ? player.Name : "电脑" + s;
            m_Chips[s] = s == PlayerSeat ? player.Account.Chip : 5000;
        }
        All.Add(this);
    }

    void Send(string tag, params object[] fields) => m_Player.Send(tag, fields);
    /// <summary>A room-layer/game-layer message: the room name in field 1.</summary>
    void Game(string tag, params object[] fields) => m_Player.Send(tag, new object[] { Room }.Concat(fields).ToArray());
    Task Pause(int times = 1) => PauseMs <= 0 ? Task.CompletedTask : Task.Delay(PauseMs * times, m_Stop.Token);
    int Next(int seat, int n = 1) => (seat + n) % 4;
    bool IsPlayer(int seat) => seat == PlayerSeat;

    /// <summary>Seats the player: the hall's join message, then every seat (the player first), computer seats wearing
    /// the robot outfit the client recognises them by.</summary>
    public void Seat()
    {
        Send("<sh_Qiju_Join_Self>", Room, m_Player.Name, PlayerSeat, false);
        Joins();
        for (int s = 0; s < 4; s++)
        {
            if (IsPlayer(s))
            {
                Send("<sh_UI>", Server.PlayerInfo(m_Player.Account));
                Send("<sh_Avatar_Start>", Names[s]);
                foreach (var row in AvatarRows.Of(m_Player.Account)) Send("<sh_Avatar_Item>", row);
                Send("<sh_Avatar_End>", Names[s]);
                continue;
            }
            // both sexes (1 男, 2 女) and two regions: the client's default dialect "0000" and 湖南.长沙 "4301"
            var robot = new Account { Name = Names[s], Chip = m_Chips[s], Sex = 1 + s % 2, Grade = 1 + s,
                RegionId = s == 1 ? "4301" : "0000", RegionName = s == 1 ? "湖南.长沙" : "" };
            Send("<sh_UI>", Server.PlayerInfo(robot));
            Send("<sh_Avatar_Start>", Names[s]);
            Send("<sh_Avatar_Item>", Names[s], "cloth", "maleGeneric/cloth_5/mat0", 0);
            Send("<sh_Avatar_End>", Names[s]);
        }
        StartHand();
    }

    /// <summary>Every seat's &lt;sg_Qiju_Join&gt;, the player's first (it clears the other seats): the client takes its
    /// own seat and the room for the hand from it, and forgets them at each balance or 荒庄.</summary>
    void Joins()
    {
        Game("<sg_Qiju_Join>", Names[PlayerSeat], PlayerSeat, true);
        for (int s = 0; s < 4; s++)
        {
            if (IsPlayer(s)) continue;
            Game("<sg_Qiju_Join>", Names[s], s, true);
        }
        PropService.SendInfo(m_Player, PlayerSeat);
    }

    /// <summary>&lt;cg_Qiju_Start&gt;: the player is ready; the computer seats are always ready. The seats are sent
    /// again first (the client's table was restarted after the last hand).</summary>
    public void RequestStart()
    {
        if (Playing || Closed) return;
        Joins();
        for (int s = 0; s < 4; s++) Game("<sg_Qiju_Start>", s);
        StartHand();
    }

    void StartHand()
    {
        Playing = true;
        _ = Task.Run(async () =>
        {
            try
            {
                await PlayHandAsync();
                if (!Closed) { ChestService.HandPlayed(m_Player); PropService.HandPlayed(m_Player, PlayerSeat); }
            }
            catch (OperationCanceledException) { }
            catch (Exception e) { Console.WriteLine($"table {Room}: {e}"); }
            finally { Playing = false; }
        });
    }

    /// <summary>&lt;cg_Qiju_PlayerOut&gt;: the player leaves; the hand (if any) stops.</summary>
    public void Leave()
    {
        if (Closed) return;
        Game("<sg_Qiju_PlayerOut>", PlayerSeat);
        Close();
    }

    public void Close()
    {
        Closed = true;
        m_Stop.Cancel();
        lock (Server.StateLock) All.Remove(this);
    }

    /// <summary>An answer of the player (cg_Da_Pai, cg_Eat_Pai, cg_Pen_Pai, cg_Win_Pai, cg_Null_Pai) or a wake-up.</summary>
    public void Post(string tag, List<string> fields) => m_Inbox.Writer.TryWrite((tag, fields));

    public void SetAutoPlay(bool on)
    {
        if (AutoPlay == on) return;
        AutoPlay = on;
        Game("<sg_Svr_Replace>", PlayerSeat, on);
        Post("auto", new List<string>());
    }

    // ---- the hand ----

    async Task PlayHandAsync()
    {
        await Pause();
        m_Stock = Enumerable.Range(0, 80).Select(i => i / 4 + 1).OrderBy(_ => m_Rnd.Next()).ToList();
        for (int s = 0; s < 4; s++) { m_Hands[s] = new List<int>(); m_Melds[s] = new List<Meld>(); }
        SetAutoPlay(false);
        while (m_Inbox.Reader.TryRead(out _)) { }
        m_Dealer = m_Dealer < 0 ? m_Rnd.Next(4) : m_Dealer;
        bool replay = ReplayNext;
        ReplayNext = false;

        m_Chips[PlayerSeat] = m_Player.Account.Chip;
        for (int s = 0; s < 4; s++) Game("<sg_Player_Money>", Names[s], m_Chips[s]);
        if (replay) Send("<sg_Pai_Pu>", "Start");
        Game("<sg_QiJu_ID>", s_NextGame++);
        Game("<sg_Begin_Play>", m_Dealer, m_Dealer, ActionMs, HitMs);
        Send("<sh_PaiJu_SvMoney>", Tax);
        for (int i = 0; i < 4; i++)
        {
            int s = Next(m_Dealer, i);
            m_Hands[s].AddRange(Draw(HandSize));
            Game("<sg_Fa_Pai>", new object[] { s }.Concat(m_Hands[s].Select(c => (object)(IsPlayer(s) ? c : 0))).ToArray());
        }
        await Pause(5);
        for (int i = 0; i < 4; i++) await OpeningGroups(Next(m_Dealer, i));
        int last = Draw(1)[0];
        Game("<sg_Fa_Pai_Last>", m_Dealer, last);
        await Pause(2);
        m_Hands[m_Dealer].Add(last);
        Game("<sg_Fa_Pai_Last_InHand>");
        await Pause();
        await OpeningGroups(m_Dealer);
        if (replay) Send("<sg_Pai_Pu>", "End");

        // turns: a seat that must discard, or a seat that draws
        int seat = m_Dealer;
        bool mustDiscard = true;
        while (true)
        {
            if (m_Player.Closed) { Close(); return; }
            if (mustDiscard && m_Hands[seat].Count == 0) { seat = Next(seat); mustDiscard = false; }
            if (mustDiscard)
            {
                int card = await ChooseDiscard(seat);
                m_Hands[seat].Remove(card);
                Game("<sg_Da_Pai>", seat, card, true);
                await Pause();
                var (taker, won) = await ShowCard(card, seat, false);
                if (won) return;
                if (taker >= 0) { seat = taker; continue; }
                Game("<sg_Da_Pai>", seat, card, false);
                await Pause();
                seat = Next(seat);
                mustDiscard = false;
                continue;
            }
            if (m_Stock.Count == 0 || DrawnNext) { DrawnNext = false; await DrawnGame(); return; }
            int drawn = Draw(1)[0];
            Game("<sg_Hit_ActivePlayer>", seat);
            Game("<sg_Seize_Pai>", seat, drawn);
            await Pause(2);
            int huType = SelfGroup(seat, drawn);
            if (huType > 0)
            {
                await Pause(3);
                if (await WinAfterGroup(seat, drawn, seat, true, huType)) return;
                mustDiscard = true;
                continue;
            }
            var (t, w) = await ShowCard(drawn, seat, true);
            if (w) return;
            if (t >= 0) { seat = t; mustDiscard = true; continue; }
            Game("<sg_Da_Pai>", seat, drawn, false);
            await Pause();
            seat = Next(seat);
            mustDiscard = false;
        }
    }

    List<int> Draw(int n)
    {
        var cards = m_Stock.Take(n).ToList();
        m_Stock.RemoveRange(0, cards.Count);
        return cards;
    }

    /// <summary>After the deal: four alike in a hand are 提, three alike are 坎 (face down, hidden from others).</summary>
    async Task OpeningGroups(int seat)
    {
        foreach (var g in m_Hands[seat].GroupBy(c => c).Where(g => g.Count() >= 3).ToList())
        {
            int c = g.Key;
            m_Hands[seat].RemoveAll(x => x == c);
            if (g.Count() == 4)
            {
                var meld = new Meld { Kind = "提", Card = c, Cards = new[] { c, c, c, c } };
                m_Melds[seat].Add(meld);
                TableHuXi(seat, Others(seat), meld.HuXi);
                Game("<sg_Ti_Pai>", seat, c, 2);
            }
            else
            {
                var meld = new Meld { Kind = "坎", Card = c, Cards = new[] { c, c, c }, Hidden = true };
                m_Melds[seat].Add(meld);
                Game("<sg_Kan_Pai>", seat, IsPlayer(seat) ? c : 0);
            }
            await Pause(3);
        }
    }

    int[] Others(int seat) => Enumerable.Range(0, 4).Where(s => s != seat).ToArray();

    /// <summary>&lt;sg_Table_HuXi&gt;: a payment of hu-xi (times the hall's multiple) to a seat, sent before the
    /// action it belongs to. Three payers pay once each; a single payer pays three times.</summary>
    void TableHuXi(int to, int[] from, int huXi, int type = 0)
    {
        if (huXi <= 0) return;
        long money = huXi * (long)m_Hall.Multiple;
        int mult = from.Length == 3 ? 1 : 3;
        foreach (var f in from) Pay(f, -money * mult);
        Pay(to, money * 3);
        PayTax();
        Game("<sg_Table_HuXi>", to, string.Join(';', from), huXi, money, type);
    }

    /// <summary>The tax of &lt;sh_PaiJu_SvMoney&gt; is taken from every seat at each payment (the client's
    /// RoomBalance and BalanceManager subtract it from every seat's change).</summary>
    void PayTax()
    {
        for (int s = 0; s < 4; s++) Pay(s, -Tax);
    }

    void Pay(int seat, long money)
    {
        // the player's chips are the account's (a chest award adds to them between payments)
        m_Chips[seat] = (IsPlayer(seat) ? m_Player.Account.Chip : m_Chips[seat]) + money;
        if (IsPlayer(seat)) m_Player.Account.Chip = m_Chips[seat];
    }

    /// <summary>A seat's own drawn card on its own groups: 提 on a 坎/偎, 跑 on a 碰, 偎 on a pair. Done at once.</summary>
    int SelfGroup(int seat, int card)
    {
        var meld = m_Melds[seat].FirstOrDefault(m => m.Card == card && m.Cards.Length == 3 && m.Kind is "坎" or "偎" or "碰");
        if (meld != null)
        {
            bool ti = meld.Kind != "碰";
            int type = meld.Kind == "坎" ? 1 : 0;
            meld.Kind = ti ? "提" : "跑";
            meld.Cards = new[] { card, card, card, card };
            meld.Hidden = false;
            TableHuXi(seat, Others(seat), meld.HuXi);
            if (ti) Game("<sg_Ti_Pai>", seat, card, type);
            else Game("<sg_Pao_Pai>", seat, card, 0);
            return ti ? Rules.HtTi : Rules.HtPao;
        }
        if (m_Hands[seat].Count(c => c == card) == 2)
        {
            m_Hands[seat].RemoveAll(c => c == card);
            var wei = new Meld { Kind = "偎", Card = card, Cards = new[] { card, card, card }, Hidden = true };
            m_Melds[seat].Add(wei);
            TableHuXi(seat, Others(seat), wei.HuXi);
            Game("<sg_Wei_Pai>", seat, card, false);
            return Rules.HtWei;
        }
        return 0;
    }

    /// <summary>After a seat's 偎/提/跑: a win when its hand alone splits. The player is asked (win or cancel).</summary>
    async Task<bool> WinAfterGroup(int seat, int card, int from, bool drawn, int huType)
    {
        if (Rules.Split(m_Hands[seat]) == null) return false;
        if (IsPlayer(seat) && !AutoPlay)
        {
            int key = ++m_ActionKey;
            Game("<sg_Select_Action>", seat, card, false, true, false, "", key, true);
            Game("<sg_CountDown>", 1, seat, ActionMs, 0);
            var got = await WaitAnswer(key, ActionMs, "<cg_Win_Pai>", "<cg_Null_Pai>");
            Game("<sg_Select_Action_Cancel>", seat);
            if (got.Tag != "<cg_Win_Pai>") return false;
        }
        await Win(seat, card, from, drawn, huType);
        return true;
    }

    /// <summary>
    /// A card shown on the table (discarded by, or drawn for, seat from). In order: a win, a 跑 on another seat's
    /// 坎/偎, a 碰, an eat (by the next seat, or by the drawer itself). The player is asked; computer seats win and
    /// peng when they can and never eat. Gives the seat that took the card (it then discards) and whether it won.
    /// </summary>
    async Task<(int Taker, bool Won)> ShowCard(int card, int from, bool drawn)
    {
        // the player's offer
        bool offer = drawn || !IsPlayer(from);
        bool canWin = false, canPeng = false;
        int[] tree = new int[43];
        if (offer)
        {
            var hand = m_Hands[PlayerSeat];
            canWin = WinOffer || CanWin(PlayerSeat, card);
            canPeng = !IsPlayer(from) && hand.Count(c => c == card) == 2;
            if (IsPlayer(from) || Next(from) == PlayerSeat) tree = Rules.EatTree(hand, card);
        }
        bool canEat = tree[0] != 0;
        string answer = "cancel";
        List<string> answerFields = null;
        if (canWin || canPeng || canEat)
        {
            WinOffer = false;
            if (AutoPlay)
                answer = canWin ? "win" : "cancel";
            else
            {
                int key = ++m_ActionKey;
                Game("<sg_Select_Action>", PlayerSeat, card, canPeng, canWin, canEat, Rules.TreeHex(tree), key, true);
                Game("<sg_CountDown>", 1, PlayerSeat, ActionMs, 0);
                var got = await WaitAnswer(key, ActionMs, "<cg_Win_Pai>", "<cg_Pen_Pai>", "<cg_Eat_Pai>", "<cg_Null_Pai>");
                Game("<sg_Select_Action_Cancel>", PlayerSeat);
                if (got.Tag == "<cg_Win_Pai>" && canWin) answer = "win";
                else if (got.Tag == "<cg_Pen_Pai>" && canPeng) answer = "peng";
                else if (got.Tag == "<cg_Eat_Pai>" && canEat) { answer = "eat"; answerFields = got.Fields; }
            }
        }

        // wins: the player's first, then the computer seats in order from the seat after the shower (the shower last)
        if (answer == "win") { await Win(PlayerSeat, card, from, drawn); return (PlayerSeat, true); }
        for (int i = 1; i <= 4; i++)
        {
            int s = Next(from, i);
            if (IsPlayer(s) || (s == from && !drawn)) continue;
            if (CanWin(s, card)) { await Win(s, card, from, drawn); return (s, true); }
        }
        // 跑 on another seat's hidden group (or on its 碰 when the card was drawn)
        for (int i = 1; i < 4; i++)
        {
            int s = Next(from, i);
            var meld = m_Melds[s].FirstOrDefault(m => m.Card == card && m.Cards.Length == 3
                && (m.Kind is "坎" or "偎" || (drawn && m.Kind == "碰")));
            if (meld == null) continue;
            meld.Kind = "跑";
            meld.Cards = new[] { card, card, card, card };
            meld.Hidden = false;
            TableHuXi(s, Others(s), meld.HuXi);
            Game("<sg_Pao_Pai>", s, card, 0);
            await Pause(3);
            if (await WinAfterGroup(s, card, from, drawn, Rules.HtPao)) return (s, true);
            return (s, false);
        }
        // 碰
        for (int i = 1; i < 4; i++)
        {
            int s = Next(from, i);
            if (m_Hands[s].Count(c => c == card) != 2) continue;
            if (IsPlayer(s) ? answer != "peng" : false) continue;
            m_Hands[s].RemoveAll(c => c == card);
            var meld = new Meld { Kind = "碰", Card = card, Cards = new[] { card, card, card } };
            m_Melds[s].Add(meld);
            TableHuXi(s, new[] { from }, meld.HuXi);
            Game("<sg_Pen_Pai>", s, card, from);
            await Pause(3);
            return (s, false);
        }
        // 吃 (only the player eats)
        if (answer == "eat")
        {
            int e = ParseInt(answerFields, 3), b1 = ParseInt(answerFields, 4), b2 = ParseInt(answerFields, 5);
            if (Rules.TreeAllows(tree, e, b1, b2))
            {
                var hand = m_Hands[PlayerSeat];
                var need = Rules.Shape(card, e).ToList();
                need.Remove(card);
                foreach (var c in need) hand.Remove(c);
                m_Melds[PlayerSeat].Add(new Meld { Kind = "吃", Card = card, Cards = Rules.Laid(card, e) });
                var types = new List<object> { PlayerSeat, card, e };
                foreach (var b in new[] { b1, b2 }.Where(b => b != Rules.EtNull))
                {
                    foreach (var c in Rules.Shape(card, b)) hand.Remove(c);
                    m_Melds[PlayerSeat].Add(new Meld { Kind = "比", Card = card, Cards = Rules.Laid(card, b) });
                    types.Add(b);
                }
                Game("<sg_Eat_Pai>", types.ToArray());
                await Pause(3);
                return (PlayerSeat, false);
            }
        }
        return (-1, false);
    }

    static int ParseInt(List<string> f, int i) => int.TryParse(f?.ElementAtOrDefault(i), out var v) ? v : -99;

    bool CanWin(int seat, int card) => Rules.Split(m_Hands[seat].Append(card)) != null;

    async Task<(string Tag, List<string> Fields)> WaitAnswer(int key, int ms, params string[] tags)
    {
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(m_Stop.Token);
        timeout.CancelAfter(ms);
        try
        {
            while (true)
            {
                var (tag, f) = await m_Inbox.Reader.ReadAsync(timeout.Token);
                if (tag == "auto" && AutoPlay) return ("", null);
                int keyAt = tag == "<cg_Null_Pai>" ? 2 : tag == "<cg_Eat_Pai>" ? 6 : 3;
                if (tags.Contains(tag) && ParseInt(f, keyAt) == key) return (tag, f);
            }
        }
        catch (OperationCanceledException) when (!m_Stop.IsCancellationRequested) { return ("", null); }
    }

    /// <summary>The seat's turn to discard: the player is asked (&lt;sg_ChooseHit&gt;); a timeout turns on auto-play.</summary>
    async Task<int> ChooseDiscard(int seat)
    {
        int key = ++m_ActionKey;
        Game("<sg_Hit_ActivePlayer>", seat);
        Game("<sg_ChooseHit>", key, seat);
        Game("<sg_CountDown>", 1, seat, IsPlayer(seat) ? HitMs : PauseMs * 5, 0);
        if (IsPlayer(seat) && !AutoPlay)
        {
            while (true)
            {
                var got = await WaitAnswer(key, HitMs, "<cg_Da_Pai>");
                if (got.Tag == "")
                {
                    if (!AutoPlay) SetAutoPlay(true);
                    break;
                }
                int card = ParseInt(got.Fields, 2);
                if (m_Hands[seat].Contains(card)) return card;
                Game("<sg_ChooseHit>", key, seat);
            }
        }
        else await Pause(3);
        return LeastUseful(m_Hands[seat]);
    }

    /// <summary>A computer seat's discard: a single card with the fewest neighbours (same size ±1/±2, other size).</summary>
    int LeastUseful(List<int> hand)
    {
        var counts = Rules.Counts(hand);
        int Score(int c)
        {
            int n = Rules.Num(c), score = counts[c] * 10 + counts[Rules.Other(c)] * 2;
            foreach (var d in new[] { -2, -1, 1, 2 })
                if (n + d >= 1 && n + d <= 10) score += counts[c + d];
            return score;
        }
        return hand.Distinct().OrderBy(Score).ThenBy(_ => m_Rnd.Next()).First();
    }

    // ---- the end of a hand ----

    /// <summary>
    /// A win. Without a hu type the card completes the hand; when it completes a pair in the hand the three are laid
    /// first as 碰 (偎 when the winner drew it), as the client takes a 碰/偎/跑/提 win's cards from the table. With a
    /// hu type (偎/跑/提 win) the card already lies in the winner's group and the hand alone must split.
    /// </summary>
    async Task Win(int seat, int card, int from, bool drawn, int presetHuType = -1)
    {
        var hand = presetHuType >= 0 ? m_Hands[seat].ToList() : m_Hands[seat].Append(card).ToList();
        var groups = Rules.Split(hand) ?? Rules.SplitSome(hand);   // SplitSome: a forced offer (console "win")
        int huType = presetHuType;
        Meld laid = null;
        if (presetHuType < 0)
        {
            int[] winGroup;
            (winGroup, huType) = Rules.WinGroup(groups, card);
            int at = winGroup == null ? -1 : groups.FindIndex(g => g.OrderBy(v => v).SequenceEqual(winGroup.OrderBy(v => v)));
            if (at < 0) huType = 0;     // htNone: no group holds the card (a forced offer)
            else if (huType == Rules.HtButt)
            {
                groups.RemoveAt(at);
                m_Hands[seat].RemoveAll(c => c == card);
                bool wei = drawn && from == seat;
                laid = new Meld { Kind = wei ? "偎" : "碰", Card = card, Cards = new[] { card, card, card } };
                m_Melds[seat].Add(laid);
                huType = wei ? Rules.HtWei : Rules.HtButt;
            }
            else groups[at] = winGroup;
        }
        int huXi = m_Melds[seat].Sum(m => m.HuXi) + groups.Sum(Rules.HandGroupHuXi);
        int tun = huXi >= 10 ? (huXi - 10) / 3 + 1 : 1;
        bool capped = tun > CapTun;
        if (capped) tun = CapTun;
        int huaYang = m_Melds[seat].Count(m => m.Kind is "跑" or "提") >= 2 ? 1 : 0;   // 跑双

        // 花样 first: the client picks the win's sound from it on <sg_Win_Pai>
        Game("<sg_Win_HuaYang>", seat, huaYang);
        if (laid?.Kind == "碰") Game("<sg_Pen_Pai>", seat, card, from);
        if (laid?.Kind == "偎") Game("<sg_Wei_Pai>", seat, card, false);
        if (laid != null) await Pause(3);
        Game("<sg_Win_Pai>", seat, card, from, huType);
        await Pause(3);
        // the client shows the winner's groups while the pattern message holds its queue: the hidden groups (which
        // give the computer seats' face-down 坎 their faces) come first
        HiddenGroups();
        var paiXing = new List<object> { huXi, tun };
        foreach (var m in m_Melds[seat]) paiXing.AddRange(new object[] { string.Join(';', m.Cards), m.Kind, m.HuXi });
        foreach (var g in groups) paiXing.AddRange(new object[] { string.Join(';', g), Rules.GroupName(g), Rules.HandGroupHuXi(g) });
        Game("<sg_Win_PaiXing>", paiXing.ToArray());
        Game("<sg_FengDing>", capped, tun);
        int[] payers = drawn ? Others(seat) : new[] { from };
        long money = tun * (long)BaseScore * (long)m_Hall.Multiple;
        var before = m_Chips.ToArray();
        int mult = payers.Length == 3 ? 1 : 3;
        foreach (var p in payers) Pay(p, -money * mult);
        Pay(seat, money * 3);
        PayTax();
        Game("<sg_Table_HuXi>", seat, string.Join(';', payers), huXi, money, 0);
        Game("<sg_Win_MoneyChange>", Enumerable.Range(0, 4).Select(s => (object)(m_Chips[s] - before[s])).ToArray());
        Game("<sg_ShengPais>", m_Stock.Select(c => (object)c).ToArray());
        await Pause();
        Game("<sg_Win_Balance>");
        LastWin = $"{Names[seat]} 胡牌 {huXi} 胡息 {tun} 囤";
        m_Dealer = seat;
    }

    /// <summary>荒庄: the stock is empty; the dealer passes to the next seat.</summary>
    async Task DrawnGame()
    {
        HiddenGroups();
        Game("<sg_ShengPais>", m_Stock.Select(c => (object)c).ToArray());
        await Pause();
        Game("<sg_Win_None>", 0, true);
        m_Dealer = Next(m_Dealer);
    }

    /// <summary>The hidden groups of every seat (偎/坎 and 提).</summary>
    void HiddenGroups()
    {
        for (int s = 0; s < 4; s++)
        {
            Game("<sg_Hand_WeiPai>", new object[] { s }.Concat(m_Melds[s].Where(m => m.Kind is "坎" or "偎").Select(m => (object)m.Card)).ToArray());
            Game("<sg_Hand_TiPai>", new object[] { s }.Concat(m_Melds[s].Where(m => m.Kind == "提").Select(m => (object)m.Card)).ToArray());
        }
    }

    /// <summary>Console: a grade change for the player (exp +50, a new grade when it reaches the upgrade exp).</summary>
    public void GradeChange()
    {
        var a = m_Player.Account;
        a.CurExp += 50;
        if (a.CurExp >= a.UpgradeExp) { a.CurExp -= a.UpgradeExp; a.Grade++; a.UpgradeExp *= 2; }
        Game("<sg_GradeChange>", a.Name, a.CurExp, a.UpgradeExp, a.Grade);
    }

    /// <summary>Console: a great-win notice for this room.</summary>
    public void GreatWin(string text) =>
        Send("<s_GreatWin>", Room, string.IsNullOrEmpty(text) ? (LastWin == "" ? Names[PlayerSeat] + " 大胜" : LastWin) : text);

    public void Chat(string dest, string text) => Game("<sg_Chat>", m_Player.Name, dest, text, 0);
}
