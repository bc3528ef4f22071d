// Stand-in of the game's servers: accounts and halls kept in memory, listeners on 127.0.0.1 only.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace GameServer;

public class Account
{
    public string Name;
    public string PasswordMd5;      // md5hex32(lower(password)), as the client sends it
    public long Chip = Server.NewPlayerChip;
    public int Sex = 1;             // the dress config's coding: 1 男, 2 女
    public ulong CurExp;
    public ulong UpgradeExp = 100;
    public int Grade = 1;
    public string RegionId = "0000";   // the client's default dialect (DialectManager)
    public string RegionName = "";
    // web stand-in (WebAccounts/WebStores): money, registration data, owned dresses/props by id, purchases
    public long Money = Server.NewPlayerMoney;  // 悟性
    public long Coin;                           // 金币
    public long Wx;                             // 微信 (app-store recharge, never paid here)
    public string RealName = "", IdNumber = "", RegisterInfo = "";
    public string NextLogon;                    // console: "resetpassword" or "unregister" answers the next sign-in
    public readonly Dictionary<string, OwnedItem> Items = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<string> Purchases = new();
}

public class Hall
{
    public string Name;
    public int Port;
    public ulong Multiple;
    public int MaxPersons;
    public long LeastMoney;
    public readonly List<Session> Sessions = new();
}

public class Server
{
    public const long NewPlayerChip = 1000;
    public const long NewPlayerMoney = 50000;
    public static readonly object StateLock = new();
    public static bool Quiet { get; set; }
    public static void Log(string line) { if (!Quiet) Console.WriteLine(line); }

    public readonly Dictionary<string, Account> Accounts = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<Hall> Halls = new();
    public int EntrancePort { get; private set; }
    /// <summary>Web stand-in: port wanted (0 = any free port) and dress-config file (null = WebDressConfigs.txt), set before Start.</summary>
    public int WebPortSetting;
    public string DressConfigPath;
    public int WebPort { get; private set; }
    public WebServer Web { get; private set; }
    public WebDressConfig DressConfig { get; private set; } = new();
    readonly CancellationTokenSource m_Stop = new();
    readonly List<TcpListener> m_Listeners = new();

    /// <summary>Starts the entrance on entrancePort and the halls on the ports after hallBasePort (0 = any free port).</summary>
    /// <summary>hallCount above two adds more halls (for the client's paging of the server list).</summary>
    public void Start(int entrancePort, int hallBasePort, int hallCount = 2)
    {
        DressConfig = WebDressConfig.Load(DressConfigPath ?? WebDressConfig.DefaultPath);
        Web = new WebServer(this);
        WebPort = Web.Start(WebPortSetting);
        EntrancePort = Listen(entrancePort, s => new EntranceService(this, s));
        Halls.Add(new Hall { Name = "新手场", Multiple = 1, MaxPersons = 400, LeastMoney = 100 });
        for (int i = 2; i < hallCount; i++)
            Halls.Add(new Hall { Name = $"{i}号场", Multiple = (ulong)i, MaxPersons = 300, LeastMoney = 100 * i });
        Halls.Add(new Hall { Name = "高手场", Multiple = 10, MaxPersons = 200, LeastMoney = 5000 });
        for (int i = 0; i < Halls.Count; i++)
        {
            var hall = Halls[i];
            hall.Port = Listen(hallBasePort == 0 ? 0 : hallBasePort + i, s => new HallService(this, hall, s));
        }
    }

    int Listen(int port, Action<Session> attach)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        m_Listeners.Add(listener);
        _ = Task.Run(async () =>
        {
            while (!m_Stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(m_Stop.Token); }
                catch (Exception) { break; }
                var session = new Session(client);
                attach(session);
                _ = session.RunAsync(m_Stop.Token);
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        m_Stop.Cancel();
        foreach (var l in m_Listeners) l.Stop();
        Web?.Stop();
        lock (StateLock)
            foreach (var h in Halls) foreach (var s in h.Sessions.ToList()) s.Close();
    }

    public static string Md5Hex(string text) =>
        Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>Sex goes as the client's TSex (0 女, 1 男). The player-info layout shared by &lt;sh_Player_Info&gt; and &lt;sh_UI&gt; (tag + 14 fields).</summary>
    public static object[] PlayerInfo(Account a) => new object[]
    {
        a.Name, a.Chip, a.Sex == 2 ? 0 : 1, "", "", "", "", "", a.CurExp, a.UpgradeExp, a.Grade, "", a.RegionId, a.RegionName
    };

    /// <summary>Every hall session (console commands reach the connected players).</summary>
    public IEnumerable<Session> HallSessions() => Halls.SelectMany(h => h.Sessions).Where(s => !s.Closed);
}
