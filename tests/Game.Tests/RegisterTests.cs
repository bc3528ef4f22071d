/*
 * Drives the registration form through the host, starting from the login form's Register button,
 * with a game server run behind it. A valid run fills both pages, accepts the downloaded agreement
 * and signs in, then checks the account the server stored. A refused run checks the messages for a
 * taken name and a letters-only password.
 */
namespace Game.Tests;

/// <summary>J18: registration opened from the login form's Register button, against the web stand-in.</summary>
[Collection("server")]
public class RegisterTests
{
    /// <summary>
    /// The object path prefix shared by every register command.
    /// </summary>
    const string Root = "RegisterRoot(Clone)";

    static readonly string[] Open =
    {
        "wait 1",
        "call LoginScene.OnRegisterClicked",
        "wait 1",
    };

    [Fact]
    public void DomesticRegistration_ShowsDownloadedAgreement_ThenSignsInTheNewAccount()
    {
        using var server = new GameServerRun();
        // The code typed on page 1 must equal this value.
        server.Server.Web.Accounts.CaptchaCode = "4321";
        using var host = new HostRun(server);
        var screen = host.Run(Open.Concat(new[]
        {
            $"type {Root}/Page0/CheckItemUser.InputFieldItem newbie1",
            $"type {Root}/Page0/CheckItemPassword.InputFieldItem abc123",
            $"type {Root}/Page0/CheckItemPassword.InputFieldConfirm abc123",
            "wait 0.5",
            $"click {Root}/Page0/BtnNext",
            $"type {Root}/Page1/CheckItemIdentifer.InputFieldItem 11010519491231002X",
            $"type {Root}/Page1/CheckItemRealName.InputFieldItem 张三",
            $"type {Root}/Page1/CheckItemVerifyCode_Page1.InputFieldItem 4321",
            $"click {Root}/Page1/BtnAgreement",
            "wait 0.5",
            $"show {Root}/AgreementPage",
            $"click {Root}/AgreementPage/AgreementItem.BtnAccept",
            $"click {Root}/Page1/BtnNext1",
            "wait 0.5",
            $"click {Root}/NotificationBox.NotificationBox/NotificationBox.NotificationSuccess/NotificationBox.BtnLogin",
            "wait 2",
            "show GUI/TextName",
        }).ToArray());
        // the agreement the server's newer version names, fetched from the agreement address createRegister was given
        Assert.Contains("AgreementItem.AgreementText [Text]  Text \"碰胡子用户注册协议", screen);
        Assert.Contains("GUI/TextName [Text]  Text \"newbie1\"", screen);
        // Any click that failed to reach its button would print "click not taken".
        Assert.DoesNotContain("click not taken", screen);   // the clicks that hide their own page were taken
        var account = server.Server.Accounts["newbie1"];
        Assert.Equal("11010519491231002X", account.IdNumber);
        // The server keeps the MD5 hex of the password, not the password itself.
        Assert.Equal(GameServer.Server.Md5Hex("abc123"), account.PasswordMd5);
    }

    [Fact]
    public void TakenNameAndBadPassword_AreRefused_AndThePageStays()
    {
        using var server = new GameServerRun();
        // Registers alice1 first so that the form finds the name already taken.
        server.AddPlayer("alice1", "secret1");
        using var host = new HostRun(server);
        var screen = host.Run(Open.Concat(new[]
        {
            $"type {Root}/Page0/CheckItemUser.InputFieldItem alice1",
            $"type {Root}/Page0/CheckItemPassword.InputFieldItem abcdef",
            $"type {Root}/Page0/CheckItemPassword.InputFieldConfirm abcdef",
            "wait 0.5",
            $"click {Root}/Page0/BtnNext",
            $"show {Root}",
        }).ToArray());
        Assert.Contains("该用户名已被注册，可以使用：alice1", screen);
        Assert.Contains("密码必须为6-12位英文字母+数字组合。", screen);
        // No Page1 path in the output shows that the form stayed on page 0 after both refusals.
        Assert.DoesNotContain($"{Root}/Page1", screen);
    }
}
