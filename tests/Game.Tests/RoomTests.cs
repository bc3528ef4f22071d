using GameServer;

namespace Game.Tests;

/// <summary>J6–J10, J14: the room and hands of 碰胡子 against the table stand-in, from sign-in and queue on. The
/// server's console commands are the Table calls the console makes (win, auto, drawn, replay, grade, greatwin).</summary>
[Collection("server")]
public class RoomTests : IDisposable
{
    readonly int m_Pause = Table.PauseMs, m_Action = Table.ActionMs, m_Hit = Table.HitMs;
    readonly int? m_Seed = Table.Seed;

    public RoomTests()
    {
        // seed 3: the player (seat 0) deals and holds a kan of 小四
        Table.Seed = 3;
        Table.PauseMs = 0;
        Table.ActionMs = 4000;
        Table.HitMs = 60000;
    }

    public void Dispose()
    {
        Table.Seed = m_Seed;
        Table.PauseMs = m_Pause;
        Table.ActionMs = m_Action;
        Table.HitMs = m_Hit;
    }

    static string[] Enter(string name) => HostRun.SignIn(name).Append("click ServerScene/ServerListSprite/Server0").ToArray();

    /// <summary>The server console: waits for the player's table, then runs the script on it.</summary>
    static Task Console(string name, Func<Table, Task> script) => Task.Run(async () =>
    {
        for (int i = 0; i < 400; i++)
        {
            Table table;
            lock (Server.StateLock) table = Table.All.LastOrDefault(t => t.Names[t.PlayerSeat] == name && !t.Closed);
            if (table != null) { await script(table); return; }
            await Task.Delay(50);
        }
    });

    /// <summary>Waits until the table's hand is over.</summary>
    static async Task HandOver(Table table)
    {
        await Task.Delay(500);
        while (table.Playing) await Task.Delay(50);
    }

    static string Run(GameServerRun server, string name, Func<Table, Task> console, params string[] commands)
    {
        server.AddPlayer(name, "secret");
        using var host = new HostRun(server);
        var task = Console(name, console);
        var screen = host.Run(Enter(name).Concat(commands).ToArray());
        task.Wait(5000);
        return screen;
    }

    [Fact]
    public void J6_SeatsMoneyChatAutoPlayGrade()
    {
        using var server = new GameServerRun();
        Table table = null;
        var screen = Run(server, "j6", async t => { table = t; await Task.Delay(3000); t.SetAutoPlay(true); t.GradeChange(); },
            "wait 10", "key Return", "wait 0.2", "type ChatManager/ChatInput 你好", "key Return", "wait 0.5", "show ChatManager",
            "type ChatManager/ChatInput debug.fps", "key Return", "wait 1", "show",
            "click TuoGuanObj", "wait 1", "show TuoGuanObj");
        var pages = screen.Split("> show");
        Assert.Contains("Bubble_stBottom/TargetText [Text]  Text \"你好\"", pages[1]);     // sent, and echoed by the table
        Assert.Contains("RoomPlayerInfoMgr/stBottom/textName [Text]  Text \"j6\"", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stRight/textName [Text]  Text \"电脑1\"", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stTop/textName [Text]  Text \"电脑2\"", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stLeft/textName [Text]  Text \"电脑3\"", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stTop/textMoney [Text, DigitSprite]  Text \"5000\"", pages[2]);
        Assert.Contains("FPS:", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stBottom/curExp [Text]  Text \"50.00 %\"", pages[2]);
        Assert.Contains("TuoGuanObj [Button]", pages[2]);
        Assert.DoesNotContain("TuoGuanObj [Button]", pages[3]);
        Assert.False(table.AutoPlay);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J7_DealKanDiscardByClickWinOffer()
    {
        Table.ActionMs = 30000;     // the eat offer waits for the client, which shows it after the other seats' turns
        using var server = new GameServerRun();
        Table table = null;
        var clicks = new List<string>();
        for (int i = 0; i < 36; i++)
        {
            clicks.Add("click \"RoomPlayerMgr/stBottom/HandCardList/New Game Object#" + (1 + i % 3) + "/ScripCard(Clone)\"");
            clicks.Add("click OperationBar/BtnWin");
            clicks.Add("wait 0.4");
        }
        const string melds = "RoomPlayerMgr/stBottom/PutCardRoot";
        // the win is offered once the eat is past (the first discard, at about 11 s, leads to the eat offer)
        var screen = Run(server, "j7", async t => { table = t; await Task.Delay(22000); t.WinOffer = true; await HandOver(t); },
            new[] { "wait 9", "show RoomPlayerMgr/stBottom", "click RoomPlayerMgr/stBottom/SortButton",
                "drag \"RoomPlayerMgr/stBottom/HandCardList/New Game Object#8/ScripCard(Clone)\" \"RoomPlayerMgr/stBottom/HandCardList/New Game Object#6\"",
                "wait 0.5", "show RoomPlayerMgr/stBottom/HandCardList",
                "click \"RoomPlayerMgr/stBottom/HandCardList/New Game Object#5/ScripCard(Clone)\"", "wait 14",
                "click OperationBar/BtnEat", "wait 0.5", "click EatMatchPop/EatPopup/ListGroup/SelectableCardList(Clone)/Toggle", "wait 3",
                "hover RoomPlayerMgr/WeiCardsShower", "wait 1", "show " + melds, "hover RoomPlayerMgr/stBottom/SortButton", "wait 1", "show " + melds }
                .Concat(clicks).Append("show RoomPlayerMgr/WinCardTitle").ToArray());
        var pages = screen.Split("> show");
        // the kan of 小四 lies in the meld area, out of the hand; the seat's countdown runs
        Assert.Contains("stBottom/PutCardRoot/New Game Object/ScripCard(Clone)#2 [ScripCardSprite, BumpDirection] ScripCardSprite.Value=4", pages[1]);
        Assert.Contains("stBottom/CountDownRoot/CountDown/CountDownText [Text]  Text \"5", pages[1]);
        // dragged 小一 onto the 小二 column
        Assert.Contains("New Game Object#6/ScripCard(Clone)#1", pages[2]);
        // 大四 drawn, eaten as 大三-大四-大五 by its shape's toggle in the popup, and laid as a meld
        Assert.Contains("cardNo:scDa_4 eatType:etMiddle", pages[3]);
        Assert.Contains(melds + "/New Game Object#1/ScripCard(Clone)#2 [ScripCardSprite, BumpDirection] ScripCardSprite.Value=14", pages[3]);
        // the pointer over the melds turns the hidden kan face up (as the shown melds lie), and back when it leaves
        Assert.Contains(melds + "/New Game Object/ScripCard(Clone)#2 [ScripCardSprite, BumpDirection] ScripCardSprite.Value=4 rotation (0, 180, 0)", pages[3]);
        Assert.DoesNotContain("Value=4 rotation", pages[4]);
        // discarded by a click on its turn; won on the offer
        Assert.Contains("request out card", pages[5]);
        Assert.Contains("Audio: play m_CardSortClip", pages[2]);
        Assert.StartsWith("j7 胡牌", table.LastWin);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J8_WinRevealBalanceBackToRoom_HuangZhuangReloads()
    {
        using var server = new GameServerRun();
        var screen = Run(server, "j8", async t =>
        {
            await Task.Delay(1000);
            t.WinOffer = true;
            t.SetAutoPlay(true);
            t.GreatWin("j8 大胜");
            await HandOver(t);
            while (!t.Playing) await Task.Delay(50);
            await Task.Delay(1000);
            t.DrawnNext = true;
            t.SetAutoPlay(true);
        }, new[] { "wait 24", "show" }.Concat(ClickStart(8)).Concat(new[] { "wait 10", "show" }).ToArray());
        var pages = screen.Split("> show");
        // the win card and pattern, the hidden groups and the stock shown, then the balance screen
        Assert.Contains("Animator WinCardTitle: Index = 1", pages[1]);
        Assert.Contains("Audio: play m_ShowBottomClip", pages[1]);
        Assert.Contains("name:j8\tlocalMoney:1000\tchangeMoney:25", pages[1]);
        // back in the room: the money as the server counts it (once), the great-win notice, Start
        Assert.Contains("RoomPlayerInfoMgr/stBottom/textMoney [Text, DigitSprite]  Text \"1025\"", pages[1]);
        Assert.Contains("SystemBubble/TargetText [Text]  Text \"j8 大胜\"", pages[1]);
        Assert.Contains("BtnStart [Button]", pages[1]);
        // 荒庄: the room is loaded again, Start shown
        Assert.Contains("Audio: play m_WinNoneClip", pages[2]);
        Assert.Contains("RestartRestart", pages[2]);
        Assert.Contains("BtnStart [Button]", pages[2]);
        Assert.DoesNotContain("Exception", screen);
    }

    /// <summary>Clicks Start once a second for a while: it shows only once the room is back after a hand.</summary>
    static IEnumerable<string> ClickStart(int seconds) =>
        Enumerable.Range(0, seconds).SelectMany(_ => new[] { "click BtnStart", "wait 1" });

    /// <summary>A first hand that ends in 荒庄 at once (auto-play, the stock runs out at the first draw).</summary>
    static async Task DrawnHand(Table t)
    {
        await Task.Delay(1000);
        t.DrawnNext = true;
        t.SetAutoPlay(true);
        await HandOver(t);
    }

    [Fact]
    public void J9_StartNextHand_ReturnToServerScene_QuitClosesControllers()
    {
        using var server = new GameServerRun();
        server.AddPlayer("j9", "secret");
        using var host = new HostRun(server);
        bool secondHand = false;
        Table table = null;
        var console = Console("j9", async t =>
        {
            table = t;
            await DrawnHand(t);
            while (!t.Playing) await Task.Delay(50);
            secondHand = true;
            await DrawnHand(t);
        });
        var screen = host.Run(Enter("j9").Concat(new[] { "wait 10" }).Concat(ClickStart(8)).Concat(new[]
        {
            "wait 10", "show ToolBar", "click ToolBar/m_BtnReturn", "wait 3", "show",
        }).ToArray());
        console.Wait(5000);
        var pages = screen.Split("> show");
        Assert.True(secondHand);
        Assert.Matches(@"ToolBar/m_BtnReturn \[[^\]]*\]  Button\r?\n", pages[1]);
        Assert.Contains("ServerScene [GameServerScene", pages[2]);
        Assert.True(table.Closed);
        var log = File.ReadAllText(Path.Combine(host.DataPath, "GameLog.log"));
        Assert.Contains("CloseHallController", log);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J10_ReplayRunsWithoutAnimation()
    {
        using var server = new GameServerRun();
        var screen = Run(server, "j10", async t =>
        {
            await DrawnHand(t);
            t.ReplayNext = true;
        }, new[] { "wait 10" }.Concat(ClickStart(8)).Concat(new[] { "show RoomPlayerMgr/stBottom" }).ToArray());
        var page = screen.Split("> show")[1];
        Assert.Contains("HandCardList/New Game Object", page);
        // the replayed opening: dealt at once, without the deal's sounds
        var replay = page.Substring(page.LastIndexOf("RestartRestart"));
        Assert.Contains("m_StartGameClip", replay);
        Assert.DoesNotContain("m_DealCardClip", replay);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J14_SoundsAndDialectVoices()
    {
        Table.Seed = 1;     // seat 1 deals: its first discard is offered to the player
        using var server = new GameServerRun();
        var clicks = Enumerable.Range(0, 40).SelectMany(_ => new[] { "click OperationBar/BtnWin", "wait 0.5" });
        // offers left unanswered beep as their time runs out; a later one offers the win
        var screen = Run(server, "j14", async t => { await Task.Delay(12000); t.WinOffer = true; await HandOver(t); },
            new[] { "wait 5" }.Concat(clicks).Concat(new[] { "wait 8", "show AudioSourceMgr" }).ToArray());
        foreach (var sound in new[] { "m_StartGameClip", "m_DealCardClip", "m_CardSortClip", "m_GetCardClip", "m_ClockWarningClip",
            "Sound/0000/Man/Hu", "Audio/WinSmile_sxMale", "m_ShowBottomClip", "m_WinCheersClip", "m_MoneyChangedClip" })
            Assert.Contains("Audio: play " + sound, screen);
        // the dialect voice of each shown card: the seat's region and sex (seat 1 女 of 4301, seat 2 男 of 0000), the
        // card's size and number
        Assert.Matches(@"Audio: play Sound/4301/Woman/(Small|Big)/\d+ ", screen);
        Assert.Matches(@"Audio: play Sound/0000/Man/(Small|Big)/\d+ ", screen);
    }

    [Fact]
    public void RoomError_ShowsBox_ThenServerScene()
    {
        using var server = new GameServerRun();
        var screen = Run(server, "err", async t =>
        {
            await Task.Delay(2000);
            lock (Server.StateLock) foreach (var session in server.Server.HallSessions()) session.Send("<s_Error>", "服务器维护");
        }, "wait 12", "show ConfirmationBox(Clone)", "click ConfirmationBox(Clone)/BtnOK", "wait 2", "show");
        var pages = screen.Split("> show");
        Assert.Contains("ConfirmationBox(Clone)/TextMessage [Text]  Text \"服务器维护\"", pages[1]);
        Assert.Contains("ServerScene [GameServerScene", pages[2]);
    }
}
