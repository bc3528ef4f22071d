/*
 * Signs in through the host and drives the server list against a server with a set number of
 * halls. It checks how hall names are laid out over the pages, the box shown when a hall asks for
 * more than the player has, and that picking the first hall puts the player's session into it.
 */
namespace Game.Tests;

/// <summary>J4: the server list's paging and pick.</summary>
[Collection("server")]
public class ServerListTests
{
    [Fact]
    public void Paging_TooFewChipsBox_PickEntersHall()
    {
        // With 8 halls, the first page shows halls 1–6 and the next page shows 7 and the last one.
        using var server = new GameServerRun(hallCount: 8);
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        var screen = host.Run(SignInTests.Login.Concat(new[]
        {
            "click ServerScene/ServerListSprite/BtnNextPage", "wait 0.2", "show",
            "click ServerScene/ServerListSprite/Server5", "wait 0.5", "show",
            "click ConfirmationBox(Clone)/BtnOK", "wait 0.2",
            "click ServerScene/ServerListSprite/BtnPreviousPage", "wait 0.2",
            "click ServerScene/ServerListSprite/Server0", "wait 3", "show",
        }).ToArray());
        var pages = screen.Split("> show");
        Assert.Contains("Server0/ServerName [Text]  Text \"新手场\"", pages[1]);
        Assert.Contains("Server5/ServerName [Text]  Text \"6号场\"", pages[1]);
        Assert.Contains("Server1/ServerName [Text]  Text \"7号场\"", pages[2]);
        Assert.Contains("Server5/ServerName [Text]  Text \"高手场\"", pages[2]);
        // The hall picked on the second page asks for 5000, which the new player does not have, so
        // a confirmation box appears instead of the hall.
        Assert.Contains("你至少需要5000悟性值", pages[3]);
        Assert.Contains("GameRoomScene [", pages[4]);
        // The hall session list on the server must now hold alice.
        Assert.Contains(server.Server.Halls[0].Sessions, s => s.Name == "alice");
        Assert.DoesNotContain("click not taken", screen);   // BtnNextPage hides itself
    }

    [Fact]
    public void MiddlePage_SixHallsWithoutTheFirstOrLast_FillSixCells()
    {
        // With 14 halls there is a middle page, and its six cells must each show a name.
        using var server = new GameServerRun(hallCount: 14);
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        var screen = host.Run(SignInTests.Login.Concat(new[]
        {
            "click ServerScene/ServerListSprite/BtnNextPage", "wait 0.2", "show",
        }).ToArray());
        var page = screen.Split("> show")[2];
        for (int i = 0; i < 6; i++) Assert.Contains($"Server{i}/ServerName [Text]  Text \"", page);
    }
}
