using GameServer;

namespace Game.Tests;

/// <summary>J12 create avatar, J13 seat and preview avatars, J17 dress config and dress expiry.</summary>
[Collection("server")]
public class AvatarTests
{
    static string[] Login(string name) => HostRun.SignIn(name, "pw").Append("show").ToArray();

    [Fact]
    public void NewAccount_DressesStepwise_Saves_BackOnServerSceneWithAvatar()
    {
        using var server = new GameServerRun();
        using var host = new HostRun(server);
        var screen = host.Run(Login("carol").Concat(new[]
        {
            "click GUI/cloth/BtnPrev", "click GUI/cloth/BtnNext", "wait 0.2", "show GUI/cloth",
            "click GUI/BtnCreate", "show",
            "wait 3", "show",
        }).ToArray());
        var pages = screen.Split("> show");
        Assert.Contains("CreateAvatarScene [CreateAvatarScene]", pages[1]);
        Assert.Contains("GUI/TextName [Text]  Text \"carol\"", pages[1]);
        // the second of the two cloths, whichever the scene started with
        Assert.Contains(pages[2].Split('\n'), l => l.StartsWith("GUI/cloth/BtnPrev [") && l.TrimEnd().EndsWith("Button"));
        Assert.Contains(pages[2].Split('\n'), l => l.StartsWith("GUI/cloth/BtnNext [") && l.TrimEnd().EndsWith("Button (not interactable)"));
        Assert.Contains("正在保存您的形象信息，请稍候...", pages[3]);
        Assert.Contains("ServerScene [GameServerScene", pages[4]);
        Assert.Contains("ServerScene/PlayerInfoSprite/textName [Text]  Text \"carol\"", pages[4]);
        Assert.Contains("ServerScene/PlayerInfoSprite/Character/maleGeneric [", pages[4]);
        var worn = server.Server.Accounts["carol"].Items.Values.Where(i => i.Equipped).Select(i => i.Res).ToList();
        Assert.Equal(4, worn.Count);
        Assert.Contains("maleGeneric/cloth_6/mat2", worn);
    }

    [Fact]
    public void RandomDress_CreateRefused_ShowsServiceMessage_StaysOnCreateAvatar()
    {
        using var server = new GameServerRun();
        // the avatar is made elsewhere while this client still shows the create-avatar scene
        var madeElsewhere = Task.Run(() =>
        {
            for (var stop = DateTime.Now.AddSeconds(30); DateTime.Now < stop; Thread.Sleep(20))
                lock (GameServer.Server.StateLock)
                    if (server.Server.Accounts.ContainsKey("dave"))
                    {
                        var item = new GameServer.OwnedItem { Id = "maleGeneric/cloth_6/mat1", Category = "cloth", Res = "maleGeneric/cloth_6/mat1", Equipped = true };
                        server.Server.Accounts["dave"].Items[item.Id] = item;
                        return;
                    }
        });
        using var host = new HostRun(server);
        var screen = host.Run(Login("dave").Concat(new[]
            { "click GUI/BtnRandom", "wait 0.2", "show TargetCharacter", "click GUI/BtnCreate", "wait 2", "show" }).ToArray());
        madeElsewhere.Wait();
        // the random dress is put on the preview at once
        Assert.Contains("Animation maleGeneric: blend idle", screen.Split("> show")[2]);
        var page = screen.Split("> show")[3];
        Assert.Contains("MessageBox(Clone)/TextMessage [Text]  Text \"形象已经创建过了\"", page);
        Assert.DoesNotContain("Waiting(Clone)", page);
        Assert.Contains("CreateAvatarScene [CreateAvatarScene]", page);
    }

    [Fact]
    public void NewerDressConfig_CachedEncrypted_VersionSentNextStart_ExpiryNotice()
    {
        using var server = new GameServerRun();
        var account = server.AddPlayer("erin", "pw");
        account.Items["maleGeneric/cloth_1/mat0"].ExpiresAt = 1;
        using var host = new HostRun(server);
        var first = host.Run(Login("erin"));
        var cache = Path.Combine(host.DataPath, "DressConfigCache.dat");
        Assert.True(File.Exists(cache));
        Assert.DoesNotContain("props", File.ReadAllText(cache));
        Assert.Contains("MessageBox(Clone)/TextMessage [Text]  Text \"您的", first);
        var logFile = Path.Combine(host.DataPath, "GameLog.log");
        Assert.Matches(@"SendMsg:<ch_Logon>\terin\t.*\t1\t", File.ReadAllText(logFile));
        Assert.Contains("ReceivedMsg:<sh_Dress_Config_Updated>", File.ReadAllText(logFile));
        File.Delete(logFile);
        host.Run(Login("erin"));
        var log = File.ReadAllText(logFile);
        Assert.Matches(@"SendMsg:<ch_Logon>\terin\t.*\t1\.1\t", log);
        Assert.DoesNotContain("<sh_Dress_Config_Updated>", log);
    }

    [Fact]
    public void SeatAvatars_BuiltFromData_PlayIdle_InServerSceneAndRoom()
    {
        // seed 1: once the player's turns time out (auto-play), computer seat 1 (female) wins at once
        var (seed, pause, action, hit) = (Table.Seed, Table.PauseMs, Table.ActionMs, Table.HitMs);
        (Table.Seed, Table.PauseMs, Table.ActionMs, Table.HitMs) = (1, 0, 1000, 1000);
        using var server = new GameServerRun();
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        string screen;
        try { screen = host.Run(SignInTests.Login.Concat(new[] { "click ServerScene/ServerListSprite/Server0", "wait 2", "show", "wait 45", "show" }).ToArray()); }
        finally { (Table.Seed, Table.PauseMs, Table.ActionMs, Table.HitMs) = (seed, pause, action, hit); }
        var pages = screen.Split("> show");
        Assert.Contains("PlayersAvatar/Avatar_stBottom/maleGeneric [Animation, CharacterCfg, SkinnedMeshRenderer]", pages[1]);
        Assert.Contains("Animation maleGeneric: cross-fade to idle", pages[1]);
        // the computer seats: each seat panel wears the same character as the seat's avatar, though the panel was first
        // made at the join, from reset (female) data, and a male seat then needs it made again
        var lines = pages[2].Split('\n');
        var prefabs = new[] { "stLeft", "stTop", "stRight" }.Select(seat =>
        {
            var prefab = lines.Single(l => l.StartsWith($"PlayersAvatar/Avatar_{seat}/")).Split('/')[2].Split(' ')[0];
            Assert.Contains($"RoomPlayerInfoMgr/{seat}/Character/{prefab} [", pages[2]);
            return prefab;
        }).ToList();
        Assert.Contains("maleGeneric", prefabs);
        Assert.Contains("Animation maleGeneric: queue idle", pages[2]);
        // the computer seats (seats 1 and 3 female) wear the robot outfit's one part
        Assert.Contains("PlayersAvatar/Avatar_stLeft/femaleGeneric [Animation, CharacterCfg, SkinnedMeshRenderer] parts{Materials/femaleGeneric/cloth_5/mat0}", pages[2]);
        Assert.Contains("PlayersAvatar/Avatar_stTop/maleGeneric [Animation, CharacterCfg, SkinnedMeshRenderer] parts{Materials/maleGeneric/cloth_5/mat0}", pages[2]);
        // the winning computer seat plays the win clip AnimationConfigs.txt marks robot, not the player's (free) one
        Assert.Contains("Animation femaleGeneric: cross-fade to win2", pages[3]);
        Assert.DoesNotMatch(@"cross-fade to win\r?\n", pages[3]);
    }
}
