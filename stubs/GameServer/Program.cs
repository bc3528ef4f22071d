// Stand-in of the game's servers: console program. Options: --entrance-port N (3000), --hall-port N (3100).
// Console commands reach the connected hall players: error <text>, money <text>, guide <text>, accounts, quit.
using GameServer;

int entrancePort = 3000, hallPort = 3100;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--entrance-port") entrancePort = int.Parse(args[i + 1]);
    else if (args[i] == "--hall-port") hallPort = int.Parse(args[i + 1]);
}
var server = new Server();
server.Start(entrancePort, hallPort);
Console.WriteLine($"entrance 127.0.0.1:{server.EntrancePort}; halls " +
    string.Join(", ", server.Halls.Select(h => $"{h.Name} 127.0.0.1:{h.Port} (least {h.LeastMoney})")));
string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 2);
    var text = parts.Length > 1 ? parts[1] : "";
    lock (Server.StateLock)
    {
        switch (parts[0])
        {
            case "error": foreach (var s in server.HallSessions()) s.Send("<s_Error>", text); break;
            case "money": foreach (var s in server.HallSessions()) s.Send("<sh_NotEnough_Money>", text); break;
            case "guide": foreach (var s in server.HallSessions()) s.Send("<sh_Guide_Msg>", 2, text, ""); break;
            case "accounts":
                foreach (var a in server.Accounts.Values) Console.WriteLine($"{a.Name} chip {a.Chip}");
                break;
            case "quit": server.Stop(); return;
            case "": break;
            default: Console.WriteLine("commands: error <text>, money <text>, guide <text>, accounts, quit"); break;
        }
    }
}
// standard input closed (started in the background): keep serving until the process is stopped
Thread.Sleep(Timeout.Infinite);
