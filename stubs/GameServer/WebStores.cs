// Stand-in of the game's web services: the stores. Dress store (buy-avatar-component-by-game-type), the prop
// ("wuxing") service of DressPropComm (get-props, get-player-money, buy-prop, equip-prop, renewals-prop,
// query-prop-info), the exchange store (get-props, get-money, buy-props), the recharge store (get-products; app-store
// billing always answers unpaid), the dress config text (DressConfigs.html) and the CPA event recorder.
// Money (悟性), coins (金币), chips and owned items are kept on the account, in memory.
using System.Text.Json.Nodes;

namespace GameServer;

public class WebStores
{
    /// <summary>A "wuxing" prop on sale: a cloth (res = its combine key) with a level, a life and a win reward.</summary>
    public class PropOffer
    {
        public string Id, Name, Desc, Res;
        public int Sex, Level;
        public long LifeMs, Money, Coin, RewardMoney;
    }

    /// <summary>An exchange-store item: pay 悟性, get chips.</summary>
    public class ExchangeOffer
    {
        public int Id;
        public string Name, Description, Resource;
        public int Price, ExchangeChip, GiftChip;
    }

    public class Product
    {
        public string Id, Name, Description, PayType, Picture;
        public double Price;
        public long Wx;
    }

    public record CpaEvent(string Udid, string Command, string Game, string Platform, DateTime Time);

    const long Day = 24L * 3600 * 1000;

    public readonly List<PropOffer> PropOffers = new()
    {
        new PropOffer { Id = "wuxing-jin-m", Name = "五行·金", Desc = "穿上后对局胜利额外获得悟性。", Res = "maleGeneric/cloth_6/mat2",
            Sex = 1, Level = 1, LifeMs = 7 * Day, Money = 30000, Coin = 0, RewardMoney = 200 },
        new PropOffer { Id = "wuxing-jin-f", Name = "五行·金", Desc = "穿上后对局胜利额外获得悟性。", Res = "femaleGeneric/cloth_7/mat1",
            Sex = 2, Level = 1, LifeMs = 7 * Day, Money = 30000, Coin = 0, RewardMoney = 200 },
    };

    public readonly List<ExchangeOffer> ExchangeOffers = new()
    {
        new ExchangeOffer { Id = 1, Name = "1000筹码", Description = "用1000悟性兑换1000筹码，另送100筹码", Resource = "chip_small",
            Price = 1000, ExchangeChip = 1000, GiftChip = 100 },
        new ExchangeOffer { Id = 2, Name = "10000筹码", Description = "用10000悟性兑换10000筹码，另送1500筹码", Resource = "chip_big",
            Price = 10000, ExchangeChip = 10000, GiftChip = 1500 },
    };

    public readonly List<Product> AppStoreProducts = new()
    {
        new Product { Id = "wx.60", Name = "60微信", Description = "充值6元获得60微信", PayType = "cash", Price = 6, Wx = 60, Picture = "wx_60" },
        new Product { Id = "wx.300", Name = "300微信", Description = "充值30元获得300微信", PayType = "cash", Price = 30, Wx = 300, Picture = "wx_300" },
    };

    public readonly List<CpaEvent> CpaEvents = new();

    readonly Server m_Server;
    readonly WebAccounts m_Accounts;

    public WebStores(Server server, WebServer web)
    {
        m_Server = server;
        m_Accounts = web.Accounts;
        const string store = "/json/invoke";
        web.OnJson(store, "buy-avatar-component-by-game-type", BuyDress);
        web.OnJson(store, "get-props", c => { if (c.Params.Count >= 3) GetProps(c); else ExchangeGetProps(c); });
        web.OnJson(store, "get-player-money", GetPlayerMoney);
        web.OnJson(store, "buy-prop", BuyProp);
        web.OnJson(store, "equip-prop", EquipProp);
        web.OnJson(store, "renewals-prop", RenewProp);
        web.OnJson(store, "query-prop-info", QueryPropInfo);
        web.OnJson(store, "get-money", ExchangeGetMoney);
        web.OnJson(store, "buy-props", ExchangeBuy);

        const string mobile = "/mobile-store/json/invoke";
        web.OnJson(mobile, "get-products", GetProducts);
        web.OnJson(mobile, "can-pay", CanPay);
        web.OnJson(mobile, "cash-trade", CashTrade);
        web.OnJson(mobile, "get-props", ExchangeGetProps);
        web.OnJson(mobile, "get-money", ExchangeGetMoney);
        web.OnJson(mobile, "buy-props", ExchangeBuy);

        web.OnGet("/DressConfigs.html", _ => m_Server.DressConfig.Text.Length == 0
            ? WebResponse.NotFound("dress config")
            : WebResponse.Text(m_Server.DressConfig.Text, "text/html; charset=utf-8"));
        web.OnGet("/user/command", CpaCommand);
    }

    Account SignedIn(WebCall call) => m_Accounts.SignedIn(call);

    /// <summary>Equips item and takes off whatever else the account wore in its category; gives that one.</summary>
    public static OwnedItem Equip(Account account, OwnedItem item)
    {
        OwnedItem previous = null;
        foreach (var other in account.Items.Values)
            if (other != item && other.Equipped && other.Category == item.Category)
            {
                other.Equipped = false;
                previous ??= other;
            }
        item.Equipped = true;
        return previous;
    }

    // ---- dress store ----

    /// <summary>params [user, dressId, gameSign] → {id, type, val_time, remainMoney, message}.</summary>
    void BuyDress(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var dressId = call.P(1);
        if (!m_Server.DressConfig.Entries.TryGetValue(dressId, out var entry) || entry.Sex != account.Sex ||
            !entry.Scenes.Contains("SilverDressStore"))
        {
            call.Fail(WebServer.ErrNotFound, "商店里没有这件服饰");
            return;
        }
        var now = WebServer.NowMs;
        if (account.Items.TryGetValue(entry.Id, out var owned) && !owned.IsProp && !owned.Expired(now) && owned.Equipped)
        {
            call.Fail(WebServer.ErrRefused, "您已经穿着这件服饰了");
            return;
        }
        if (account.Money < entry.Price)
        {
            call.Fail(WebServer.ErrRefused, $"悟性不足：需要{entry.Price}，您有{account.Money}");
            return;
        }
        account.Money -= entry.Price;
        long life = WebDressConfig.LifeOf(entry.ValTime);
        owned ??= new OwnedItem { Id = entry.Id, Category = entry.Category, Res = entry.Id };
        owned.ExpiresAt = life < 0 ? -1 : Math.Max(now, owned.ExpiresAt) + life;
        owned.OverdueNotified = false;
        account.Items[owned.Id] = owned;
        Equip(account, owned);
        account.Purchases.Add($"dress {entry.Id} for {entry.Price}");
        call.Ok(new JsonObject
        {
            ["id"] = entry.Id, ["type"] = entry.Category, ["val_time"] = owned.RemainMs(now),
            ["remainMoney"] = account.Money, ["message"] = $"购买成功：{entry.Name}"
        });
    }

    // ---- prop service (DressPropComm): params [user, gameSign, clientVersion, (propId)] ----

    static JsonObject Price(long money, long coin) => new() { ["money"] = money, ["coin"] = coin };

    PropOffer OfferOf(string id) => PropOffers.FirstOrDefault(o => string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase));

    /// <summary>TOwnAttribute of an owned prop or dress.</summary>
    JsonObject OwnAttribute(OwnedItem item, long now)
    {
        var offer = item.IsProp ? OfferOf(item.Id) : null;
        m_Server.DressConfig.Entries.TryGetValue(item.Res, out var entry);
        long money = offer?.Money ?? entry?.Price ?? 0, coin = offer?.Coin ?? 0;
        return new JsonObject
        {
            ["res"] = item.Res, ["level"] = offer?.Level ?? entry?.NeedLevel ?? 0, ["life"] = item.RemainMs(now),
            ["price"] = Price(money, coin), ["salePrice"] = Price(money / 2, coin / 2), ["status"] = item.Equipped ? 1 : 2
        };
    }

    /// <summary>TProp&lt;TOwnAttribute&gt;; a plain dress has its combine key as id.</summary>
    JsonObject OwnProp(OwnedItem item, long now)
    {
        if (item == null)
            return new JsonObject
            {
                ["id"] = "", ["name"] = "", ["desc"] = "",
                ["attribute"] = new JsonObject
                {
                    ["res"] = "", ["level"] = 0, ["life"] = 0, ["price"] = Price(0, 0), ["salePrice"] = Price(0, 0), ["status"] = 0
                }
            };
        var offer = item.IsProp ? OfferOf(item.Id) : null;
        m_Server.DressConfig.Entries.TryGetValue(item.Res, out var entry);
        return new JsonObject
        {
            ["id"] = item.Id, ["name"] = offer?.Name ?? entry?.Name ?? item.Id, ["desc"] = offer?.Desc ?? "",
            ["attribute"] = OwnAttribute(item, now)
        };
    }

    JsonObject Operation(Account account, bool succ, string msg, OwnedItem old, OwnedItem now, long time) => new()
    {
        ["succ"] = succ, ["msg"] = msg,
        ["remainMoney"] = new JsonObject { ["currentCoin"] = account.Coin, ["currentMoney"] = account.Money },
        ["old"] = OwnProp(old, time), ["now"] = OwnProp(now, time)
    };

    void GetProps(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var now = WebServer.NowMs;
        var list = new JsonArray();
        foreach (var offer in PropOffers.Where(o => o.Sex == account.Sex))
        {
            if (account.Items.TryGetValue(offer.Id, out var owned) && owned.IsProp)
            {
                list.Add(new JsonObject
                {
                    ["id"] = offer.Id, ["name"] = offer.Name, ["desc"] = offer.Desc, ["dataTag"] = "wuxing-own",
                    ["data"] = OwnAttribute(owned, now).ToJsonString(WebServer.JsonOptions)
                });
            }
            else
            {
                var sell = new JsonObject
                {
                    ["res"] = offer.Res, ["level"] = offer.Level, ["life"] = WebDressConfig.LifeOf(offer.LifeMs),
                    ["price"] = Price(offer.Money, offer.Coin), ["rewardMoney"] = offer.RewardMoney
                };
                list.Add(new JsonObject
                {
                    ["id"] = offer.Id, ["name"] = offer.Name, ["desc"] = offer.Desc, ["dataTag"] = "wuxing-sell",
                    ["data"] = sell.ToJsonString(WebServer.JsonOptions)
                });
            }
        }
        call.Ok(list);
    }

    void GetPlayerMoney(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        call.Ok(new JsonObject { ["succ"] = true, ["msg"] = "", ["coin"] = account.Coin, ["money"] = account.Money });
    }

    /// <summary>Buys a wuxing prop (by prop id) or a plain cloth (by combine key); either is put on at once.</summary>
    void BuyProp(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var id = call.P(3);
        var now = WebServer.NowMs;
        var offer = OfferOf(id);
        string name, category, res;
        long money, coin = 0, life;
        bool isProp = offer != null;
        if (isProp)
        {
            if (offer.Sex != account.Sex)
            {
                call.Ok(Operation(account, false, "这件道具不适合您的角色", null, null, now));
                return;
            }
            (name, res, money, coin, life) = (offer.Name, offer.Res, offer.Money, offer.Coin, WebDressConfig.LifeOf(offer.LifeMs));
            category = WebDressConfig.CategoryOf(res);
        }
        else if (m_Server.DressConfig.Entries.TryGetValue(id, out var entry) && entry.Sex == account.Sex &&
                 entry.Scenes.Contains("SilverDressStore"))
        {
            (name, res, money, life, category) = (entry.Name, entry.Id, entry.Price, WebDressConfig.LifeOf(entry.ValTime), entry.Category);
        }
        else
        {
            call.Ok(Operation(account, false, "没有这件道具", null, null, now));
            return;
        }
        if (account.Items.TryGetValue(isProp ? offer.Id : res, out var owned) && !owned.Expired(now))
        {
            call.Ok(Operation(account, false, $"您已经拥有{name}", null, owned, now));
            return;
        }
        if (account.Money < money || account.Coin < coin)
        {
            call.Ok(Operation(account, false, $"悟性或金币不足：需要{money}悟性{(coin > 0 ? $"、{coin}金币" : "")}", null, null, now));
            return;
        }
        account.Money -= money;
        account.Coin -= coin;
        owned ??= new OwnedItem { Id = isProp ? offer.Id : res, Category = category, Res = res, IsProp = isProp };
        owned.ExpiresAt = life < 0 ? -1 : now + life;
        owned.OverdueNotified = false;
        account.Items[owned.Id] = owned;
        var previous = Equip(account, owned);
        account.Purchases.Add($"prop {owned.Id} for {money}/{coin}");
        call.Ok(Operation(account, true, $"购买成功：{name}", previous is { IsProp: true } ? previous : null, owned, now));
    }

    void EquipProp(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var now = WebServer.NowMs;
        if (!account.Items.TryGetValue(call.P(3), out var owned))
        {
            call.Ok(Operation(account, false, "您没有这件道具", null, null, now));
            return;
        }
        if (owned.Expired(now))
        {
            call.Ok(Operation(account, false, "道具已过期，请先续费", null, owned, now));
            return;
        }
        var previous = Equip(account, owned);
        call.Ok(Operation(account, true, "装备成功", previous is { IsProp: true } ? previous : null, owned, now));
    }

    void RenewProp(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var now = WebServer.NowMs;
        var offer = OfferOf(call.P(3));
        if (offer == null || !account.Items.TryGetValue(offer.Id, out var owned))
        {
            call.Ok(Operation(account, false, "您没有这件道具", null, null, now));
            return;
        }
        if (account.Money < offer.Money || account.Coin < offer.Coin)
        {
            call.Ok(Operation(account, false, $"悟性或金币不足：续费需要{offer.Money}悟性", null, owned, now));
            return;
        }
        account.Money -= offer.Money;
        account.Coin -= offer.Coin;
        long life = WebDressConfig.LifeOf(offer.LifeMs);
        owned.ExpiresAt = life < 0 ? -1 : Math.Max(now, owned.ExpiresAt) + life;
        owned.OverdueNotified = false;
        account.Purchases.Add($"renew {owned.Id} for {offer.Money}/{offer.Coin}");
        call.Ok(Operation(account, true, "续费成功", null, owned, now));
    }

    void QueryPropInfo(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var now = WebServer.NowMs;
        bool hasProp = account.Items.Values.Any(i => i.IsProp && !i.Expired(now));
        var offer = PropOffers.Where(o => o.Sex == account.Sex).OrderBy(o => o.Money).FirstOrDefault();
        var msg = hasProp || offer == null ? "" : $"穿上「{offer.Name}」，每局胜利可额外获得{offer.RewardMoney}悟性，要去看看吗？";
        call.Ok(new JsonObject { ["succ"] = true, ["msg"] = msg, ["hasProp"] = hasProp });
    }

    // ---- exchange store: params [user, (propsId)] ----

    void ExchangeGetProps(WebCall call)
    {
        if (SignedIn(call) == null) return;
        var list = new JsonArray();
        foreach (var o in ExchangeOffers)
            list.Add(new JsonObject
            {
                ["resource"] = o.Resource, ["description"] = o.Description, ["id"] = o.Id, ["name"] = o.Name,
                ["gift_chip"] = o.GiftChip, ["price"] = o.Price, ["exchange_chip"] = o.ExchangeChip, ["val_time"] = 0
            });
        call.Ok(list);
    }

    void ExchangeGetMoney(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        call.Ok(new JsonObject { ["remain_money"] = account.Money, ["remain_chip"] = account.Chip });
    }

    void ExchangeBuy(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        var offer = int.TryParse(call.P(1), out var id) ? ExchangeOffers.FirstOrDefault(o => o.Id == id) : null;
        if (offer == null)
        {
            call.Fail(WebServer.ErrNotFound, "没有这个兑换项目");
            return;
        }
        if (account.Money < offer.Price)
        {
            call.Fail(WebServer.ErrRefused, $"悟性不足：需要{offer.Price}，您有{account.Money}");
            return;
        }
        account.Money -= offer.Price;
        account.Chip += offer.ExchangeChip + offer.GiftChip;
        account.Purchases.Add($"exchange {offer.Id} for {offer.Price}");
        call.Ok(new JsonObject
        {
            ["props"] = new JsonObject
            {
                ["resource"] = offer.Resource, ["description"] = offer.Description, ["id"] = offer.Id, ["name"] = offer.Name,
                ["gift_chip"] = offer.GiftChip, ["price"] = offer.Price, ["exchange_chip"] = offer.ExchangeChip, ["val_time"] = 0
            }
        });
    }

    // ---- recharge store (app-store billing answers unpaid) ----

    void GetProducts(WebCall call)
    {
        if (SignedIn(call) == null) return;
        var list = new JsonArray();
        if (call.P(1) == "app-store")
            foreach (var p in AppStoreProducts)
                list.Add(new JsonObject
                {
                    ["id"] = p.Id, ["name"] = p.Name, ["description"] = p.Description, ["payType"] = p.PayType,
                    ["formattedPrice"] = $"¥{p.Price:0.##}", ["price"] = p.Price, ["picture"] = p.Picture, ["wx"] = p.Wx,
                    ["promotionsType"] = 0, ["promotionsMoney"] = 0, ["promotionsDesc"] = ""
                });
        call.Ok(list);
    }

    void CanPay(WebCall call)
    {
        if (SignedIn(call) == null) return;
        var known = AppStoreProducts.Any(p => p.Id == call.P(2));
        call.Ok(new JsonObject
        {
            ["result"] = false, ["productId"] = call.P(2),
            ["message"] = known ? "订单未支付：本服务器不接受App Store付款" : "没有这个商品"
        });
    }

    void CashTrade(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        account.Purchases.Add($"app-store receipt refused ({call.P(2).Length} chars)");
        call.Ok(new JsonObject { ["productId"] = "", ["status"] = 2, ["wx"] = account.Wx, ["message"] = "订单未支付" });
    }

    // ---- CPA events: GET /user/command?udid=&command=&game=&platform= → {"identifer"} ----

    WebResponse CpaCommand(WebRequest request)
    {
        string Q(string k) => request.Query.TryGetValue(k, out var v) ? v : "";
        var udid = Q("udid");
        if (udid.Length == 0 || Q("command").Length == 0)
            return new WebResponse { Status = 400, ContentType = "text/plain", Body = "udid and command required"u8.ToArray() };
        CpaEvents.Add(new CpaEvent(udid, Q("command"), Q("game"), Q("platform"), DateTime.Now));
        var identifer = "cpa-" + Server.Md5Hex(udid + "|" + Q("game")).Substring(0, 16);
        Server.Log($"CPA {Q("command")} udid {udid} game {Q("game")} platform {Q("platform")} ({CpaEvents.Count} events)");
        return WebResponse.Text(new JsonObject { ["identifer"] = identifer }.ToJsonString(), "application/json; charset=utf-8");
    }
}
