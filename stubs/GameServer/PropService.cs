// Stand-in of the game server's equipped props ("wuxing" items, PropController's messages) over the hall/room
// connection. The equipped prop is the player's own wuxing prop of the web stand-in (WebStores.PropOffers, bought or
// given with the console's "prop <name>"). Its status: ready → launched (launch) → after the hand a reward (the offer's
// reward money × level), then a cooldown; each hand adds a round (duiJu) and exp; at the round limit it dies (revive
// for money); enough exp allows an upgrade (for money). Money is the account's 悟性 (Account.Money), coins Account.Coin.
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace GameServer;

public class PropState
{
    public const int Activity = 0, Ready = 1, Launched = 2, Cd = 3, Dead = 4;
    public int Status = Ready;
    public long ReadyAt;        // unix ms the cooldown ends
    public int Level = 1, DuiJu, Exp, UpgradeExp = PropService.FirstUpgradeExp;
}

public class PropService
{
    /// <summary>Rounds (hands) a prop lives before it dies; exp (hands) for the first upgrade (each later one doubles).</summary>
    public static int DuiJuLimit = 5, FirstUpgradeExp = 2;
    /// <summary>Cooldown after a launched hand; the time a ready prop is reported ready for (the panel asks again after it).</summary>
    public static long CooldownMs = 5000, ReadyMs = 60000, UpgradeCost = 2000, ReviveCost = 1000;
    static readonly ConditionalWeakTable<Account, PropState> s_States = new();
    static readonly ConditionalWeakTable<Session, PropService> s_Services = new();

    readonly Server m_Server;
    readonly Session m_Session;
    int m_Seat;

    public PropService(Server server, Session session)
    {
        m_Server = server;
        m_Session = session;
        s_Services.AddOrUpdate(session, this);
        session.On("<c_query_prop_status>", f => Operate(f, "<s_equiped_prop_status>", null));
        session.On("<c_equiped_launch_prop>", f => Operate(f, "<s_equiped_prop_launch>", Launch));
        session.On("<c_equiped_upgrade_prop>", f => Operate(f, "<s_equiped_prop_upgrade>", Upgrade));
        session.On("<c_equiped_resurrection_prop>", f => Operate(f, "<s_equiped_prop_resurrection>", Revive));
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>The player's equipped wuxing prop (null: none) and its state.</summary>
    public static (OwnedItem Item, WebStores.PropOffer Offer, PropState State) Of(Server server, Account account)
    {
        var item = account.Items.Values.FirstOrDefault(i => i.IsProp && i.Equipped && !i.Expired(Now));
        var offer = item == null ? null : server.Web.Stores.PropOffers.FirstOrDefault(o => string.Equals(o.Id, item.Id, StringComparison.OrdinalIgnoreCase));
        if (offer == null) return (null, null, null);
        var state = s_States.GetValue(account, _ => new PropState());
        if (state.Status == PropState.Cd && Now >= state.ReadyAt) state.Status = PropState.Ready;
        return (item, offer, state);
    }

    /// <summary>Console "prop &lt;name&gt;": gives the player the wuxing prop of its sex, put on.</summary>
    public static void Give(Server server, Account account)
    {
        var offer = server.Web.Stores.PropOffers.FirstOrDefault(o => o.Sex == account.Sex) ?? server.Web.Stores.PropOffers[0];
        foreach (var i in account.Items.Values.Where(i => i.Category == "cloth")) i.Equipped = false;
        account.Items[offer.Id] = new OwnedItem { Id = offer.Id, Category = "cloth", Res = offer.Res, IsProp = true, Equipped = true,
            ExpiresAt = Now + WebDressConfig.LifeOf(offer.LifeMs) };
    }

    static JsonObject Status(string id, PropState s) => new()
    {
        ["id"] = id, ["status"] = s.Status, ["remain"] = s.Status == PropState.Cd ? Math.Max(0, s.ReadyAt - Now) : s.Status == PropState.Ready ? ReadyMs : 0,
        ["duiJu"] = s.DuiJu, ["duiJuLimit"] = DuiJuLimit, ["exp"] = s.Exp, ["upgradeExp"] = s.UpgradeExp,
        ["upgrade"] = s.Exp >= s.UpgradeExp,
    };

    /// <summary>&lt;s_equiped_prop_requirement&gt;: the cost of what the panel offers next (revive when dead, else upgrade).</summary>
    static void SendRequirement(Session s, PropState state) =>
        s.Send("<s_equiped_prop_requirement>", 0, new JsonObject
            { ["money"] = state.Status == PropState.Dead ? ReviveCost : UpgradeCost, ["coin"] = 0 }.ToJsonString());

    /// <summary>Table hook (seat join): &lt;s_equiped_prop_info&gt; seat, the prop; then its requirement.</summary>
    public static void SendInfo(Session s, int seat)
    {
        lock (Server.StateLock)
        {
            if (s.Account == null || !s_Services.TryGetValue(s, out var service)) return;
            var (item, offer, state) = Of(service.m_Server, s.Account);
            if (item == null) return;
            service.m_Seat = seat;
            s.Send("<s_equiped_prop_info>", seat, new JsonObject
            {
                ["id"] = item.Id, ["res"] = item.Res, ["name"] = offer.Name, ["desc"] = offer.Desc, ["level"] = state.Level,
                ["life"] = item.RemainMs(Now), ["statusInfo"] = Status(item.Id, state),
            }.ToJsonString());
            SendRequirement(s, state);
        }
    }

    /// <summary>A request on the prop (field 0 its id): the action gives (succ, msg); the answer carries the status.</summary>
    void Operate(List<string> f, string answer, Func<Account, WebStores.PropOffer, PropState, (bool, string)> action)
    {
        if (m_Session.Account == null) return;
        var (item, offer, state) = Of(m_Server, m_Session.Account);
        if (item == null || !string.Equals(item.Id, f.ElementAtOrDefault(0), StringComparison.OrdinalIgnoreCase))
        {
            if (action != null) m_Session.Send(answer, 0, new JsonObject { ["succ"] = false, ["msg"] = "没有装备这件道具", ["id"] = f.ElementAtOrDefault(0) ?? "" }.ToJsonString());
            return;
        }
        if (action == null) { m_Session.Send(answer, 0, Status(item.Id, state).ToJsonString()); return; }
        var (succ, msg) = action(m_Session.Account, offer, state);
        SendRequirement(m_Session, state);
        m_Session.Send(answer, 0, new JsonObject { ["succ"] = succ, ["msg"] = msg, ["id"] = item.Id, ["statusInfo"] = Status(item.Id, state) }.ToJsonString());
        if (succ && action == Upgrade) SendInfo(m_Session, m_Seat);     // the new level
    }

    static (bool, string) Launch(Account a, WebStores.PropOffer offer, PropState s)
    {
        if (s.Status != PropState.Ready) return (false, "道具还不能发动");
        s.Status = PropState.Launched;
        return (true, $"「{offer.Name}」已发动，本局结束可获得{offer.RewardMoney * s.Level}悟性");
    }

    static (bool, string) Upgrade(Account a, WebStores.PropOffer offer, PropState s)
    {
        if (s.Exp < s.UpgradeExp) return (false, "经验不足，还不能升级");
        if (a.Money < UpgradeCost) return (false, $"悟性不足：升级需要{UpgradeCost}悟性，您有{a.Money}");
        a.Money -= UpgradeCost;
        s.Level++;
        s.Exp = 0;
        s.UpgradeExp *= 2;
        return (true, $"「{offer.Name}」升到{s.Level}级");
    }

    static (bool, string) Revive(Account a, WebStores.PropOffer offer, PropState s)
    {
        if (s.Status != PropState.Dead) return (false, "道具没有失效");
        if (a.Money < ReviveCost) return (false, $"悟性不足：复活需要{ReviveCost}悟性，您有{a.Money}");
        a.Money -= ReviveCost;
        s.Status = PropState.Ready;
        s.DuiJu = 0;
        return (true, $"「{offer.Name}」复活了");
    }

    /// <summary>Table hook (a hand ended): a round and exp for the prop (&lt;s_equiped_prop_status&gt;); a launched prop pays its
    /// reward (&lt;s_equiped_prop_rewards&gt; seat, reward; &lt;s_equiped_money_change&gt;) and cools down; at the round limit it dies.</summary>
    public static void HandPlayed(Session s, int seat)
    {
        lock (Server.StateLock)
        {
            if (s.Account == null || !s_Services.TryGetValue(s, out var service)) return;
            var (item, offer, state) = Of(service.m_Server, s.Account);
            if (item == null || state.Status == PropState.Dead) return;
            bool launched = state.Status == PropState.Launched;
            long reward = launched ? offer.RewardMoney * state.Level : 0;
            s.Account.Money += reward;
            state.DuiJu++;
            state.Exp++;
            if (launched) { state.Status = PropState.Cd; state.ReadyAt = Now + CooldownMs; }
            if (state.DuiJu >= DuiJuLimit) state.Status = PropState.Dead;
            if (!launched)
            {
                s.Send("<s_equiped_prop_status>", seat, Status(item.Id, state).ToJsonString());
                SendRequirement(s, state);
                return;
            }
            s.Send("<s_equiped_prop_rewards>", seat, new JsonObject
            {
                ["succ"] = true, ["id"] = item.Id, ["msg"] = $"「{offer.Name}」为您赢得{reward}悟性",
                ["completeMoney"] = reward, ["currentMoney"] = s.Account.Money, ["statusInfo"] = Status(item.Id, state),
            }.ToJsonString());
            s.Send("<s_equiped_money_change>", seat, new JsonObject
                { ["changeMoney"] = reward, ["currentMoney"] = s.Account.Money, ["changeCoin"] = 0, ["currentCoin"] = s.Account.Coin }.ToJsonString());
            SendRequirement(s, state);
        }
    }
}
