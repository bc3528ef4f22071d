/*
 * Runs the hall, toolbar and logging flows through a scripted client host and an in-process
 * server. The constructor sets the hall's static queue delay to 4000 ms, and Dispose sets it back
 * to 0 for later tests. PushOnHallSignIns sends scripted server messages into successive hall
 * sessions. Each message reaches a different sign-in, so one client run can meet several hall
 * errors in a row. Screens are split at "> show" and compared page by page.
 */
namespace Game.Tests;

/// <summary>J5 hall, J11 toolbar, J19 log and analytics.</summary>
[Collection("server")]
public class HallTests : IDisposable
{
    // the hall keeps a player this long in its queue before the seat (the stand-in's --queue-ms)
    public HallTests() => GameServer.HallService.QueueMs = 4000;

    /// <summary>
    /// Dispose always sets the delay back to 0, not to a value saved earlier.
    /// </summary>
    public void Dispose() => GameServer.HallService.QueueMs = 0;

    /// <summary>
    /// EnterHall picks the first server and shows the result after 1.5 s; BoxOk confirms a box and
    /// shows the result after 2 s.
    /// </summary>
    static readonly string[] EnterHall = { "click ServerScene/ServerListSprite/Server0", "wait 1.5", "show" };
    static readonly string[] BoxOk = { "click ConfirmationBox(Clone)/BtnOK", "wait 2", "show" };

    /// <summary>As the stand-in's console commands do: each message goes to the next hall sign-in, as soon as it is made.</summary>
    static Task PushOnHallSignIns(GameServerRun server, params object[][] messages) => Task.Run(() =>
    {
        // This set holds the sessions that already received a message, so no sign-in gets two.
        var seen = new HashSet<GameServer.Session>();
        foreach (var message in messages)
        {
            // Each message gets its own 30 s deadline; if no new session appears in time, that
            // message is never sent and the loop goes on to the next one.
            for (var stop = DateTime.Now.AddSeconds(30); DateTime.Now < stop; Thread.Sleep(20))
            {
                lock (GameServer.Server.StateLock)
                {
                    // HashSet.Add returns true only for a session not yet in the set, so this
                    // picks the first unseen hall session and records it in one step.
                    var session = server.Server.HallSessions().FirstOrDefault(seen.Add);
                    // Continuing leaves the lock block and sleeps 20 ms before the next look.
                    if (session == null) continue;
                    // The first element is the message name and the rest are its arguments.
                    session.Send((string)message[0], message.Skip(1).ToArray());
                    break;
                }
            }
        }
    });

    [Fact]
    public void Hall_InfoPanel_QueueCancelAndAgain_ThenSeated()
    {
        using var server = new GameServerRun();
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        // The script cancels the queue, starts again, then waits 4.5 s, longer than the 4 s queue
        // delay, so the player is seated.
        var screen = host.Run(SignInTests.Login.Concat(EnterHall).Concat(new[]
        {
            "call QueueSprite.OnButtonCancelClicked", "wait 0.5", "show",
            "click BtnStart", "wait 0.5", "show QueueSprite(Clone)",
            "wait 4.5", "show RoomPlayerInfoMgr/stTop/textName",
        }).ToArray());
        var pages = screen.Split("> show");
        Assert.Contains("GameRoomScene/ServerInfo [Text]  Text \"新手场  1  001\"", pages[2]);
        Assert.Contains("RoomPlayerInfoMgr/stBottom/textName [Text]  Text \"alice\"", pages[2]);
        Assert.Contains("GA: Design SignIn:新手场", pages[2]);
        Assert.Contains("QueueSprite(Clone) [QueueSprite]", pages[2]);
        Assert.DoesNotContain("BtnStart [Button]", pages[2]);
        Assert.DoesNotContain("QueueSprite(Clone)", pages[3]);
        Assert.Contains("BtnStart [Button]", pages[3]);
        Assert.Contains("QueueSprite(Clone) [QueueSprite]", pages[4]);
        // Once seated, the top seat shows a computer player.
        Assert.Contains("Text \"电脑2\"", pages[5]);
    }

    [Fact]
    public void HallErrors_ServerError_NotEnoughMoney_RechargeGuide_BoxThenServerSceneSignedInAgain()
    {
        using var server = new GameServerRun();
        server.AddPlayer("alice", "secret");
        // Each of the three messages lands on one of the three successive hall sign-ins that the
        // script makes.
        var push = PushOnHallSignIns(server,
            new object[] { "<s_Error>", "服务器维护中" },
            new object[] { "<sh_NotEnough_Money>", "悟性值不足" },
            new object[] { "<sh_Guide_Msg>", 2, "请先充值", "" });
        using var host = new HostRun(server);
        var screen = host.Run(SignInTests.Login.Concat(EnterHall).Concat(BoxOk).Concat(EnterHall).Concat(BoxOk)
            .Concat(EnterHall).Concat(BoxOk).ToArray());
        // The push task must finish before the asserts, so that all three messages were sent.
        push.Wait();
        var pages = screen.Split("> show");
        Assert.Contains("ConfirmationBox(Clone)/TextMessage [Text]  Text \"服务器维护中\"", pages[2]);
        Assert.Contains("Text \"悟性值不足\"", pages[4]);
        Assert.Contains("Text \"请先充值\"", pages[6]);
        foreach (var back in new[] { pages[3], pages[5], pages[7] })
        {
            Assert.Contains("ServerScene [GameServerScene", back);
            Assert.DoesNotContain("Login(Clone)", back);
            Assert.DoesNotContain("ConfirmationBox", back);
            Assert.Contains("ServerScene/PlayerInfoSprite/textName [Text]  Text \"alice\"", back);
        }
        // After every box the hall connection is gone, so no hall session remains.
        Assert.Empty(server.Server.HallSessions());
    }

    [Fact]
    public void Toolbar_SoundOffKeptAcrossStarts_HelpOpensUrl()
    {
        // This host has no server; the sound setting persists in the host's data folder between
        // runs.
        using var host = new HostRun();
        var first = host.Run("wait 1", "click ServerScene/ToolBar/m_BtnSoundTurnOn", "click ServerScene/ToolBar/m_BtnHelp",
            "wait 0.3", "show ServerScene/ToolBar");
        var second = host.Run("wait 1", "show ServerScene/ToolBar");
        var third = host.Run("wait 1", "click ServerScene/ToolBar/m_BtnSoundTurnOff", "wait 0.3", "show ServerScene/ToolBar");
        Assert.Contains("ToolBar/m_BtnSoundTurnOff [Button]", first);
        Assert.DoesNotContain("ToolBar/m_BtnSoundTurnOn [Button]", first);
        Assert.Contains("OpenURL: http://www.portal.example/guide/rule/embed_penghuzi.html", first);
        Assert.Contains("ToolBar/m_BtnSoundTurnOff [Button]", second);
        Assert.DoesNotContain("ToolBar/m_BtnSoundTurnOn [Button]", second);
        Assert.Contains("ToolBar/m_BtnSoundTurnOn [Button", third.Split("> show")[1]);
        // A click on a button that has already hidden itself would be reported as not taken.
        Assert.DoesNotContain("click not taken", first + third);   // each sound button hides itself
    }

    [Fact]
    public void SignIn_WritesGameLog_AndSendsAnalytics()
    {
        using var server = new GameServerRun();
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        var screen = host.Run(SignInTests.Login);
        Assert.Contains("GA: Design FirstLoginEntrance", screen);
        // The game log is written under the host's data folder.
        var log = File.ReadAllText(Path.Combine(host.DataPath, "GameLog.log"));
        Assert.Contains("DoLoginEvent:alice", log);
        Assert.Contains("<sh_Server_Finish>", log);
    }
}
