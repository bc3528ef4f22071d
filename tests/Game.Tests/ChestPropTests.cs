/*
 * Runs the chest-task and game-prop flows from sign-in on, through a scripted client host and an
 * in-process server. The constructor shrinks the server's static settings so that a single hand
 * finishes a task and uses up a prop, and Dispose puts the saved values back. Because those
 * statics are shared, the "server" collection runs these tests one at a time. A background
 * "console" task ends each hand of the player's table as drawn with auto-play. Each screen
 * transcript is split at "> show" into pages, and the asserts compare pages with one another and
 * with the server's account state.
 */
using System.Text.RegularExpressions;
using GameServer;

namespace Game.Tests;

/// <summary>J15 (chest tasks) and J16 (game props) over the hall/room connection, from sign-in on. Hands end in 荒庄
/// at once (the console's "drawn" and auto-play); the server's state is read from its accounts.</summary>
[Collection("server")]
public class ChestPropTests : IDisposable
{
    /// <summary>
    /// The originals are captured at construction, before the constructor body overwrites them, so
    /// that Dispose can restore them.
    /// </summary>
    readonly int? m_Seed = Table.Seed;
    readonly int m_Pause = Table.PauseMs, m_Hands = ChestService.HandsPerTask, m_Limit = PropService.DuiJuLimit, m_Exp = PropService.FirstUpgradeExp;

    public ChestPropTests()
    {
        Table.Seed = 3;
        Table.PauseMs = 0;
        // One hand per task lets a single drawn hand take the progress from 0/1 to 1/1.
        ChestService.HandsPerTask = 1;
        // A round limit of 1 makes the prop reach its limit after one hand, which is when an
        // upgrade is offered.
        PropService.DuiJuLimit = 1;
        PropService.FirstUpgradeExp = 1;
    }

    public void Dispose()
    {
        Table.Seed = m_Seed;
        Table.PauseMs = m_Pause;
        ChestService.HandsPerTask = m_Hands;
        PropService.DuiJuLimit = m_Limit;
        PropService.FirstUpgradeExp = m_Exp;
    }

    static string[] SignIn(string name) => HostRun.SignIn(name);

    /// <summary>The server console: every hand of the player's table ends in 荒庄 after firstMs (later hands after 1 s).</summary>
    static Task DrawnHands(string name, int firstMs, CancellationToken stop) => Task.Run(async () =>
    {
        // Only the first hand waits firstMs; each later hand of the same run waits 1000 ms.
        int delay = firstMs;
        while (!stop.IsCancellationRequested)
        {
            Table table;
            // The table is looked up under the state lock; LastOrDefault takes the most recently
            // made open table whose player seat carries this name.
            lock (Server.StateLock) table = Table.All.LastOrDefault(t => t.Names[t.PlayerSeat] == name && !t.Closed);
            if (table != null && table.Playing)
            {
                // The delay gives the script time to act, such as launching a prop, before the
                // hand is ended.
                await Task.Delay(delay);
                delay = 1000;
                table.DrawnNext = true;
                // The inner loop then waits for the hand to finish, so each hand is forced to end
                // only once.
                table.SetAutoPlay(true);
                while (table.Playing && !stop.IsCancellationRequested) await Task.Delay(50);
            }
            // This polls every 50 ms until a table appears or cancellation is requested.
            await Task.Delay(50);
        }
    });

    static string Run(HostRun host, string name, int firstHandMs, params string[] commands)
    {
        using var stop = new CancellationTokenSource();
        // The console starts before the commands so that it is already watching when the first
        // hand begins.
        var console = DrawnHands(name, firstHandMs, stop.Token);
        var screen = host.Run(commands);
        stop.Cancel();
        // The wait is bounded at 5 s, so a stuck console cannot hang the test; its outcome is not
        // checked.
        console.Wait(5000);
        return screen;
    }

    [Fact]
    public void J15_ChestShowsTask_Open_ProgressAfterHand_ClaimAward()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("c15", "secret");
        using var host = new HostRun(server);
        var screen = Run(host, "c15", 500, SignIn("c15").Concat(new[]
        {
            "click ServerScene/ServerListSprite/Server0", "wait 3", "show ChestScene",
            "wait 12", "click ChestScene/BaoXiang", "wait 1", "show ChestScene",
            "click BtnStart", "wait 16", "show ChestScene", "show RoomPlayerInfoMgr/stBottom/textMoney",
            "click ChestScene/BaoXiang", "wait 1", "show ChestScene", "show RoomPlayerInfoMgr/stBottom/textMoney",
            "wait 6", "show ChestScene",
        }).ToArray());
        // pages[0] is the text before the first "show", so pages[n] holds the output of the nth
        // show.
        var pages = screen.Split("> show");
        Assert.Contains("HintMessage/TargetText [Text]  Text \"新的宝箱任务：点击宝箱开启，完成1局可领取500悟性\"", pages[1]);
        // opened: processing, no hand played yet
        Assert.Contains("TaskProgress [Text]  Text \"0/1\"", pages[2]);
        Assert.Contains("Animator ChestAnimator: trigger Processing", pages[2]);
        // a hand later: finished
        Assert.Contains("TaskProgress [Text]  Text \"1/1\"", pages[3]);
        Assert.Contains("Animator ChestAnimator: trigger Finish", pages[3]);
        // claimed: the award shown, the room's money raised by it (the server's chips); then the next task
        Assert.Contains("TaskAwardNum [Text]  Text \"+500\"", pages[5]);
        Assert.Contains("Animator ChestAnimator: trigger ReceiveAward", pages[5]);
        Assert.Contains("GA: Design Chest-ReceiveAward", pages[5]);
        // Money reads the digits of DigitSprite.Value on the textMoney line; for example, 1000
        // before the claim must become 1500 after it.
        long Money(string page) => long.Parse(Regex.Match(page, @"textMoney \[.*DigitSprite.Value=(\d+)").Groups[1].Value);
        Assert.Equal(Money(pages[4]) + 500, Money(pages[6]));
        // The room's shown money must also match the chips the server credited to the account.
        Assert.Equal(account.Chip, Money(pages[6]));
        Assert.Contains("Animator ChestAnimator: trigger NewTask", pages[7]);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J15_ExpiredTaskShowsHint_ThenNextTask()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("e15", "secret");
        using var host = new HostRun(server);
        // The helper waits up to 200 × 50 ms for the player's hall session, then 4 s more, then
        // expires the task of every hall session.
        var console = Task.Run(async () =>
        {
            for (int i = 0; i < 200; i++)
            {
                lock (Server.StateLock) if (server.Server.HallSessions().Any(s => s.Name == "e15")) break;
                await Task.Delay(50);
            }
            await Task.Delay(4000);
            lock (Server.StateLock) foreach (var s in server.Server.HallSessions()) ChestService.Expire(s);
        });
        var screen = host.Run(SignIn("e15").Concat(new[]
        {
            "click ServerScene/ServerListSprite/Server0", "wait 5", "show ChestScene", "wait 4", "show ChestScene",
        }).ToArray());
        console.Wait(5000);
        var pages = screen.Split("> show");
        // expired: the hint, the task cleared (the chest hidden) once it has shown, then the next task
        Assert.Contains("HintMessage/TargetText [Text]  Text \"宝箱任务已过期\"", pages[1]);
        // An empty value after the label means the progress was cleared.
        Assert.Contains("UpdateTaskProgress:\n", pages[2].Replace("\r", ""));
        Assert.Contains("Animator ChestAnimator: trigger NewTask", pages[2]);
        Assert.Contains("HintMessage/TargetText [Text]  Text \"新的宝箱任务：点击宝箱开启，完成1局可领取500悟性\"", pages[2]);
        // An expired task pays nothing, so the money stays at the new-player amount.
        Assert.Equal(Server.NewPlayerMoney, account.Money);
        Assert.DoesNotContain("Exception", screen);
    }

    /// <summary>
    /// The prop scene and the guide are added and shown before entering the hall, so the guide's
    /// answer appears on the first page.
    /// </summary>
    static readonly string[] Panel = { "add PropScene", "add PropGuide", "wait 1", "show PropGuide(Clone)", "click ServerScene/ServerListSprite/Server0", "wait 1" };

    [Fact]
    public void J16_PanelShowsProp_Launch_RewardAfterHand_UpgradeAndReviveOnOk()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("p16", "secret");
        // Giving the prop before sign-in makes the guide report hasProp True and offer nothing.
        PropService.Give(server.Server, account);
        using var host = new HostRun(server);
        // The 2000 ms before the first hand ends leaves room to launch the prop while the hand is
        // still playing.
        var screen = Run(host, "p16", 2000, SignIn("p16").Concat(Panel).Concat(new[]
        {
            "show GameProps(Clone)",
            "click GameProps(Clone)/BtnOperate", "wait 1", "show GameProps(Clone)",
            "wait 12", "show GameProps(Clone)",
            "click GameProps(Clone)/BtnUpgrade", "wait 0.5", "click ConfirmationBox(Clone)/BtnClose", "wait 0.5",
            "click GameProps(Clone)/BtnUpgrade", "wait 0.5", "click ConfirmationBox(Clone)/BtnOK", "wait 4",
            "click GameProps(Clone)/BtnOperate", "wait 0.5", "click ConfirmationBox(Clone)/BtnOK", "wait 4", "show GameProps(Clone)",
        }).ToArray());
        var pages = screen.Split("> show");
        // the guide: the player owns the item, no offer
        Assert.Contains("UnityHost: guide answer: hasProp True, toBuyProp False", pages[1]);
        // the equipped prop, ready
        Assert.Contains("TextName [Text]  Text \"五行·金\"", pages[2]);
        Assert.Contains("TextLevel [Text]  Text \"1级\"", pages[2]);
        Assert.Contains("ImageStatus [Image]  Image Sprites/PropStatus1", pages[2]);
        // launched
        Assert.Contains("ImageStatus [Image]  Image Sprites/PropStatus2", pages[3]);
        Assert.Contains("GA: Design PropLaunch:wuxing-jin-m", pages[3]);
        // after the hand: the reward, then the round limit reached (dead), an upgrade offered
        Assert.Contains("GA: Design PropReward:wuxing-jin-m:True", pages[4]);
        Assert.Contains("ImageStatus [Image]  Image Sprites/PropStatus4", pages[4]);
        Assert.Contains("BtnUpgrade [Button]  Button\n", pages[4].Replace("\r", ""));
        // Close refused the first upgrade; OK upgraded, then revived
        Assert.Contains("TextLevel [Text]  Text \"2级\"", pages[5]);
        Assert.Contains("ImageStatus [Image]  Image Sprites/PropStatus1", pages[5]);
        // Only the OK upgrade and the revive are charged, because Close cost nothing; the 200 is
        // the reward for the hand.
        Assert.Equal(Server.NewPlayerMoney + 200 - PropService.UpgradeCost - PropService.ReviveCost, account.Money);
        // Splitting on the event text and subtracting one counts how often it occurs, so exactly
        // one upgrade was sent.
        Assert.Equal(1, screen.Split("GA: Design PropUpgrade:").Length - 1);
        Assert.Contains("GA: Design PropResurrection:wuxing-jin-m", pages[5]);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void J16_ShortMoneyShowsMessage_OwnerKeptNotGuidedAgain_GuideOffersItemToNonOwner()
    {
        using var server = new GameServerRun();
        var owner = server.AddPlayer("s16", "secret");
        PropService.Give(server.Server, owner);
        // 100 is below the upgrade cost, so the OK on the upgrade box is refused.
        owner.Money = 100;
        server.AddPlayer("g16", "secret");
        using var host = new HostRun(server);
        var screen = Run(host, "s16", 500, SignIn("s16").Concat(Panel).Concat(new[]
        {
            "wait 13", "click GameProps(Clone)/BtnUpgrade", "wait 0.5", "click ConfirmationBox(Clone)/BtnOK", "wait 1", "show",
        }).ToArray());
        var pages = screen.Split("> show");
        // The message quotes the required amount and the 100 held.
        Assert.Contains("悟性不足：升级需要2000悟性，您有100", pages[2]);
        Assert.Contains("TextLevel [Text]  Text \"1级\"", pages[2]);
        // The refused upgrade leaves the money untouched.
        Assert.Equal(100, owner.Money);
        // the owner found by the guide is kept (PropUserList's file): a later start asks no more
        var again = host.Run(SignIn("s16").Concat(new[] { "add PropGuide", "wait 1", "show PropGuide(Clone)" }).ToArray());
        Assert.Contains("UnityHost: no guide for s16 (asked already, or owns an item)", again);

        // A second host with its own data folder signs in a player who owns no prop.
        using var other = new HostRun(server);
        var guide = other.Run(SignIn("g16").Concat(new[] { "add PropGuide", "wait 1", "show", "click ConfirmationBox(Clone)/BtnOK", "wait 0.5", "show" }).ToArray());
        var guidePages = guide.Split("> show");
        Assert.Contains("UnityHost: the guide offers the item (g16 owns none)", guidePages[1]);
        Assert.Contains("每局胜利可额外获得200悟性", guidePages[1]);
        Assert.Contains("Animation m_Npc: cross-fade to Speak", guidePages[1]);   // the NPC speaks
        Assert.DoesNotContain("Exception", guide);
        Assert.Contains("UnityHost: guide answer: hasProp False, toBuyProp True", guidePages[2]);
    }
}
