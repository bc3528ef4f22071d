using System.Net.Sockets;

namespace Game.Tests;

/// <summary>The game-server stand-in, in this process: the entrance on the port the client names (3000), halls and
/// the web stand-in on free loopback ports.</summary>
public sealed class GameServerRun : IDisposable
{
    public GameServer.Server Server { get; private set; }

    public GameServerRun(int hallCount = 2)
    {
        GameServer.Server.Quiet = true;
        for (int attempt = 0; ; attempt++)
        {
            Server = new GameServer.Server { WebPortSetting = 0 };
            try { Server.Start(3000, 0, hallCount); return; }
            catch (SocketException) when (attempt < 40) { Server.Stop(); Thread.Sleep(500); }
        }
    }

    /// <summary>The host's setting that sends the code's web addresses to this web stand-in.</summary>
    public string WwwRedirect => $"*=127.0.0.1:{Server.WebPort}";

    /// <summary>An account that already made its avatar (so the entrance answers success).</summary>
    public GameServer.Account AddPlayer(string name, string password)
    {
        var account = new GameServer.Account { Name = name, PasswordMd5 = GameServer.Server.Md5Hex(password.ToLowerInvariant()) };
        account.Items["maleGeneric/cloth_1/mat0"] = new GameServer.OwnedItem
            { Id = "maleGeneric/cloth_1/mat0", Category = "cloth", Res = "maleGeneric/cloth_1/mat0", Equipped = true };
        lock (GameServer.Server.StateLock) Server.Accounts[name] = account;
        return account;
    }

    public void Dispose() => Server.Stop();
}

/// <summary>Tests that use the entrance port run one after another.</summary>
[CollectionDefinition("server", DisableParallelization = true)]
public class ServerCollection { }
