namespace Game.Tests;

/// <summary>J21-J25: screens a scene holds, placed by the host's `add` (stubs/UnityHost/ScreenRecipes.cs for J21-J24).</summary>
[Collection("server")]
public class ScreenTests
{
    /// <summary>J21: the [interval=N] pause keeps the first part up past its own time, a tap skips the pause, the
    /// subtitles complete; the review prompt's button reaches ReviewInfosMgr (store review page, analytics, ReviewInfos.dat).</summary>
    [Fact]
    public void Npc_PausesAtInterval_TapSkips_ReviewButtonAnswers()
    {
        using var host = new HostRun();
        var screen = host.Run(
            "wait 0.5",
            "add NpcAnimation",
            "wait 0.2",
            "call NpcAnimation.resetAnimation 一二三[interval=5]四五六",
            "wait 3",
            "show Npc(Clone)/TextMessage",
            "key Mouse0",
            "wait 0.3",
            "show Npc(Clone)/TextMessage",
            "wait 3",
            "add ReviewNpcAnimation",
            "wait 0.3",
            "call ReviewBox.OnButtonReviewClicked",
            "wait 0.3",
            "show");
        var parts = screen.Split("> show Npc(Clone)/TextMessage");
        Assert.Contains("Text \"一二三\"", parts[1]);
        Assert.Contains("Text \"四五六\"", parts[2]);
        Assert.Contains("the NPC has finished", parts[2]);
        Assert.Contains("review answer: review now", screen);
        Assert.Contains("OpenURL: itms-apps://", screen);
        Assert.Contains("GA: Design Review:True", screen);
        Assert.DoesNotContain("ReviewNpcAnimation(Clone)", screen.Split("call ReviewBox.OnButtonReviewClicked")[1]);
        Assert.True(File.Exists(Path.Combine(host.DataPath, "ReviewInfos.dat")));
    }

    /// <summary>J22: the island map shows MapData.txt's infos, a press and release on an island selects it (raycast on the
    /// map camera); ScenesMgr swaps in the table and the room (with its RoomConfig) of a stake index.</summary>
    [Fact]
    public void IslandMap_ShowsMapData_PicksIsland_SceneryFollowsStake()
    {
        using var host = new HostRun();
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "MapData.txt"), Path.Combine(host.DataPath, "MapData.txt"));
        var screen = host.Run(
            "wait 0.5",
            "add IslandsMapMgr",
            "wait 0.2",
            "click IslandsMap(Clone)/Island3/ColliderObject",
            "wait 2.5",
            "add ScenesMgr",
            "call ScenesMgr.updateScene 2",
            "wait 0.2",
            "show");
        Assert.Contains("Island3/TextName [TextMesh]  TextMesh \"风岛\"", screen);
        Assert.Contains("Island3/TextLimit [TextMesh]  TextMesh \"悟性要求：5000\"", screen);
        Assert.Contains("island 3 selected (AirIsland)", screen);
        Assert.Contains("m_TableParent/SilverTable(Clone)", screen);
        Assert.Contains("m_BackParent/SilverRoom(Clone) [RoomConfig]", screen);
    }

    /// <summary>J23: the CPA launch event reaches the tracking stand-in and is kept; a forced upgrade notice for a newer
    /// version is shown and Close quits.</summary>
    [Fact]
    public void Cpa_LaunchSent_ForcedUpgradeNotice_CloseQuits()
    {
        using var server = new GameServerRun();
        using var host = new HostRun(server);
        var screen = host.Run(
            "wait 0.5",
            "add CPAEvents",
            "wait 1",
            "call ScreenRecipes.Notice ntGameUpgrade true 1.01 请升级到1.01 http://download.example/penghuzi",
            "wait 0.2",
            "show MessageHintBox(Clone)",
            "click MessageHintBox(Clone)/BtnClose",
            "wait 0.5");
        var launch = Assert.Single(server.Server.Web.Stores.CpaEvents);
        Assert.Equal("CPA-GameLaunch", launch.Command);
        Assert.Equal("3DPENGHUZI", launch.Game);
        Assert.Contains("GA: Design cpa-", screen);
        Assert.True(File.Exists(Path.Combine(host.DataPath, "CPAEvents.dat")));
        Assert.Contains("text [Text]  Text \"请升级到1.01\"", screen);
        Assert.Contains("exit (Application.Quit)", screen);
    }

    /// <summary>J24: a toggle of the animation-type editor is saved to AnimationConfigs.txt.</summary>
    [Fact]
    public void AnimationEditor_SavesToggledType()
    {
        using var host = new HostRun();
        host.Run("wait 0.5", "add AnimationsMgr", "wait 0.2", "click robot", "wait 0.2");
        var saved = File.ReadAllText(Path.Combine(host.DataPath, "AnimationConfigs.txt"));
        Assert.Contains("{\"id\":\"femaleGeneric_play\",\"types\":[\"robot\"]}", saved);
    }

    /// <summary>J25: BuildVersionInfo loads its text hidden and shows it on its button.</summary>
    [Fact]
    public void BuildVersionInfo_ShowsTextOnButton()
    {
        using var host = new HostRun();
        var screen = host.Run("wait 0.5", "add BuildVersionInfo", "wait 0.2", "show BuildVersionInfo",
            "call BuildVersionInfo.OnButtonShowClicked", "wait 0.2", "show BuildVersionInfo");
        var parts = screen.Split("> show BuildVersionInfo");
        Assert.DoesNotContain("碰胡子 1.00", parts[1]);
        Assert.Contains("TextInfo [Text]  Text \"碰胡子 1.00\"", parts[2]);
    }
}
