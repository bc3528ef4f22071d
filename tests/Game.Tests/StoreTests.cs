/*
 * StoreTests sign in through the host, open the dress store's hair tab and buy. They check the
 * money and ownership recorded on the server account, including in a second host run on the same
 * server. StoreRulesTests call the store classes directly, with no host.
 */
namespace Game.Tests;

/// <summary>J20: the dress store and the recharge store's product list placed by the host, against the web stand-in's stores.</summary>
[Collection("server")]
public class StoreTests
{
    /// <summary>
    /// This is the path prefix of the detail panel, used for its buy button and for dumping it.
    /// </summary>
    const string Detail = "DressStore/DressUI/DetailRoot/DetailInfoView";

    /// <summary>Signs in, opens the dress store on the hair tab and picks the first hair (发型1, 10000 悟性).</summary>
    static readonly string[] OpenHair = SignInTests.Login.SkipLast(1).Concat(new[]
    {
        "add DressScenes",
        "wait 2",
        "click DressStore/DressUI/ShowType2",
        "click DressStore/DressUI/Cell0",
        "wait 0.5",
    }).ToArray();

    /// <summary>
    /// Waiting two seconds after confirming leaves time for the server's reply before the final
    /// dump.
    /// </summary>
    static readonly string[] Buy =
    {
        "click " + Detail + "/ButtonOperation",
        "wait 0.5",
        "show StorePopup(Clone)",
        "call StorePopup.OnButtonOkClicked",
        "wait 2",
        "show",
    };

    [Fact]
    public void DressPurchase_TakesMoney_EquipsItem_StaysOwnedAfterRestart()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("alice", "secret");
        using (var host = new HostRun(server))
        {
            var screen = host.Run(OpenHair.Concat(Buy).ToArray());
            Assert.Contains("购买成功：发型1", screen);
            // The hair costs 10000 and 40000 remains, so a freshly added account starts with
            // 50000.
            Assert.Contains("TextMoney [Text]  Text \"我的悟性:40000\"", screen);
            Assert.Contains("BuyDress:maleGeneric/hair_4/mat0 10000", screen);   // the price is read before equipping zeroes it
        }
        // These checks run after the host is disposed and read the account the server keeps.
        Assert.Equal(40000, account.Money);
        Assert.True(account.Items["maleGeneric/hair_4/mat0"].Equipped);

        // A new host on the same server acts as a restart: the hair must come back as owned from
        // the server alone.
        using var again = new HostRun(server);
        var after = again.Run(OpenHair.Concat(new[]
            { "show " + Detail, "add GenericStore", "call GenericStore.GetProducts app-store true", "wait 1", "show GenericStore" }).ToArray());
        Assert.Contains("TextName [Text]  Text \"发型1\"", after);
        // An owned item shows no buy label on its detail panel.
        Assert.DoesNotContain("购 买", after);
        // the recharge store's product list, a RechargeCellView per product
        Assert.Contains("Cells/RechargeCell(Clone)/TextName [Text]  Text \"60微信\"", after);
        Assert.Contains("Cells/RechargeCell(Clone)#1/TextPrice [Text]  Text \"<color=yellow>¥30</color>\"", after);
        Assert.Contains("Cells/RechargeCell(Clone)#1/ProductParent/RechargeProduct(Clone)", after);
    }

    [Fact]
    public void DressPurchase_RefusedWhenMoneyShort()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("alice", "secret");
        // 5000 is below the 10000 price, so the purchase is refused and neither money nor items
        // change.
        account.Money = 5000;
        using var host = new HostRun(server);
        var screen = host.Run(OpenHair.Concat(Buy).ToArray());
        Assert.Contains("悟性不足", screen);
        Assert.Equal(5000, account.Money);
        Assert.False(account.Items.ContainsKey("maleGeneric/hair_4/mat0"));
    }
}

/// <summary>The store rules that the dress store's listing rests on: expiry text, owned dresses, bought props.</summary>
public class StoreRulesTests
{
    [Fact]
    public void OwnedDressExpiry_IsRoundedUpToTheNextDay()
    {
        // The remaining life is in milliseconds, so this is one hour.
        const long hour = 3600 * 1000;
        // Expiry is now plus the hour, truncated to its date, plus one day. At 23:30 this gives
        // 00:30 the next day, whose date plus one day is the day after tomorrow.
        var day = DateTime.Now.AddMilliseconds(hour).Date.AddDays(1);
        Assert.Equal($"{day.Year}年{day.Month}月{day.Day}日过期", Generic.Store.StoreMessages.formatPropValidDay(true, hour));
    }

    [Fact]
    public void OwnedDressNotOnOffer_IsIgnored()
    {
        // hair_9 is not among the offered dresses, so recording it as owned adds no prop.
        var props = new Generic.Store.TDressPropMgr();
        props.UpdateOwnDressInfo(new GameBase.TAvatarItem { type = "hair", combineId = "maleGeneric/hair_9/mat0" });
        Assert.Null(props.GetPropById("maleGeneric/hair_9/mat0"));
    }

    [Fact]
    public void WornDress_KeepsTheRemainingTimeTheServerSent()
    {
        var worn = new GameBase.TAvatarItem { type = "hair", remainTime = -1 };   // permanent, as <sh_Avatar_Item> gives it
        GameBase.TAvatarDefinitions.parseCombineAvatarKey("maleGeneric/hair_4/mat1", ref worn);
        var avatar = new GameBase.TAvatarType();
        avatar.setAvatarItemByCategory("hair", worn);
        var props = new Generic.Store.TDressPropMgr();
        // Syncing the worn avatar marks the matching prop as equipped and copies its remainTime of
        // -1 into life.
        props.UpdateDressInfo(GameBase.TSex.sxMale, avatar);
        var prop = props.GetPropById("maleGeneric/hair_4/mat1");
        Assert.Equal(Generic.Store.TOwnStatus.psEquipped, prop.status);
        Assert.Equal(-1, prop.life);
    }

    [Fact]
    public void BoughtProp_TakesTheDressPlaceOnItsTab()
    {
        const string res = "maleGeneric/cloth_6/mat2";   // 服装2, short_sleeve
        var props = new Generic.Store.TDressPropMgr();
        // An empty avatar is synced first so the dress tabs exist before the prop data arrives.
        props.UpdateDressInfo(GameBase.TSex.sxMale, new GameBase.TAvatarType());
        props.UpdatePropData(new List<Generic.Store.TBaseProp> { new()
        {
            id = "wuxing-jin-m", dataTag = "wuxing-sell",
            data = "{\"res\":\"" + res + "\",\"level\":1,\"life\":1000,\"price\":{\"money\":1,\"coin\":0},\"rewardMoney\":0}"
        } });
        // Ownership marks the sold prop as equipped with the same res as its offer data.
        props.UpdateOwnInfo(new Generic.Store.TProp<Generic.Store.TOwnAttribute>
            { id = "wuxing-jin-m", attribute = new Generic.Store.TOwnAttribute { res = res, life = 1000, status = Generic.Store.TOwnStatus.psEquipped } });
        // The cloth/short_sleeve tab then holds only the bought prop, typed as a player prop
        // rather than a dress.
        var tab = props.getDressPropList("cloth", "short_sleeve");
        Assert.Equal(new[] { "wuxing-jin-m" }, tab.Select(p => p.id));
        Assert.Equal(Generic.Store.TStoreCategory.stPlayerProp, tab[0].storeType);
    }
}
