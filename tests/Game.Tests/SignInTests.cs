/*
 * Each test seeds a GameServerRun with accounts, builds a HostRun on it, feeds it a script of
 * sign-in, "show", "call" and "wait" commands and searches the printed screen text. Being in the
 * "server" collection, these tests run one at a time alongside other tests in that xUnit
 * collection.
 */
namespace Game.Tests;

/// <summary>J3: entrance sign-in against the game-server stand-in.</summary>
[Collection("server")]
public class SignInTests
{
    /// <summary>
    /// Ending with "show" puts the dumped screen after sign-in. StoreTests reuses this script
    /// without that last step.
    /// </summary>
    public static readonly string[] Login = HostRun.SignIn("alice").Append("show").ToArray();

    [Fact]
    public void Login_ShowsPlayerInfoAndServerList()
    {
        using var server = new GameServerRun();
        // The account must exist before the host connects, since HostRun takes the server at
        // construction.
        server.AddPlayer("alice", "secret");
        using var host = new HostRun(server);
        var screen = host.Run(Login);
        Assert.Contains("textName [Text]  Text \"alice\"", screen);
        Assert.Contains("textMoney [Text, DigitSprite]  Text \"1000\"", screen);
        Assert.Contains("ServerName [Text]  Text \"新手场\"", screen);
        Assert.Contains("ServerName [Text]  Text \"高手场\"", screen);
        // A successful sign-in leaves alice in the server's Accounts.
        Assert.True(server.Server.Accounts.ContainsKey("alice"));
    }

    [Fact]
    public void WrongPassword_ResetPassword_Unregistered_ShowRefusals_ThenQuits()
    {
        using var server = new GameServerRun();
        // This password differs from "secret", which let alice in above, so her sign-in hits the
        // wrong-password refusal.
        server.AddPlayer("alice", "other");
        server.AddPlayer("bob", "secret").NextLogon = "resetpassword";     // the console's `resetpassword bob`
        server.AddPlayer("carol", "secret").NextLogon = "unregister";      // `unregister carol`
        using var host = new HostRun(server);
        // Three sign-ins run in one session, one for each refusal. Confirming the last box and
        // waiting a second lets the program quit.
        var screen = host.Run(Login.Concat(HostRun.SignIn("bob")).Concat(HostRun.SignIn("carol"))
            .Append("show").Append("call ConfirmationBox.OnButtonOkClicked").Append("wait 1").ToArray());
        Assert.Contains("用户名或密码错误", screen);
        Assert.Contains("登录失败，您必须重置当前密码。", screen);
        Assert.Contains("登录失败，您的输入的帐号还未注册。", screen);
        Assert.Contains("exit (Application.Quit)", screen);
    }

    [Fact]
    public void StoppedServer_ShowsNetworkError_ThenQuits()
    {
        // With no server given, sign-in gets a network error box, and its OK button quits.
        using var host = new HostRun();
        var screen = host.Run(Login.Append("call ConfirmationBox.OnButtonOkClicked").Append("wait 1").ToArray());
        Assert.Contains("ConfirmationBox", screen);
        Assert.Contains("exit (Application.Quit)", screen);
    }
}
