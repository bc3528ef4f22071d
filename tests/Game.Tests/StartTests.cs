/*
 * Host scripts check the start screen and the login form without any game server: the scene tree
 * after start-up, the empty-field message and Cancel quitting.
 */
namespace Game.Tests;

/// <summary>J1, J2: the program's start and the login form.</summary>
public class StartTests
{
    [Fact]
    public void Start_ShowsLoginFormOnServerScene()
    {
        using var host = new HostRun();
        // The one-second wait lets the start-up scene load before "show" dumps it.
        var screen = host.Run("wait 1", "show");
        Assert.Contains("ServerScene [GameServerScene", screen);
        Assert.Contains("[LoginScene]", screen);
        Assert.Contains("InputUserName", screen);
        Assert.Contains("InputPassword", screen);
        Assert.DoesNotContain("Exception", screen);
    }

    [Fact]
    public void LoginForm_EmptyFieldsGiveMessage_CancelQuits()
    {
        using var host = new HostRun();
        // The 0.3-second wait lets the empty-name message appear before the first dump. Cancel
        // then needs a second to reach Application.Quit.
        var screen = host.Run("wait 1", "call LoginScene.OnLoginClicked", "wait 0.3", "show",
            "call LoginScene.OnCancelClicked", "wait 1", "show");
        Assert.Contains("Text \"用户名不能为空，请重新输入\"", screen);
        Assert.Contains("exit (Application.Quit)", screen);
    }
}
