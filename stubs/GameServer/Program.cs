// Stand-in of the game's servers: console program. Options: --entrance-port N (3000), --hall-port N (3100),
// --halls N (2), --pause-ms N (200), --action-ms N (15000), --hit-ms N (20000), --seed N (shuffle seed),
// --queue-ms N (0: how long a player waits in the hall's queue before the seat; leaving the queue then keeps it unseated).
// Web stand-in: --web-port N (8080, 0 = any free port), --dress-config FILE (WebDressConfigs.txt beside the program),
// --dress-life-ms N (life of timed dresses/props bought or created from now on, to see them expire).
// Console commands reach the connected hall players: error <text>, money <text>, guide <text>, expire (their chest
// tasks expire), accounts, quit; prop <name> (the player wears a wuxing prop); resetpassword <name>, unregister <name>
// (that account's next sign-in is answered so);
// at the tables: win (win offer on the next card), auto (auto-play for the player), replay (the next hand's opening
// as a replay), drawn (the stock runs out at the next draw: 荒庄), grade (a grade change), greatwin [text] (a great-win notice), tables.
using GameServer;

int entrancePort = 3000, hallPort = 3100, hallCount = 2;
int webPort = 8080;
string dressConfig = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--entrance-port") entrancePort = int.Parse(args[i + 1]);
    else if (args[i] == "--hall-port") hallPort = int.Parse(args[i + 1]);
    else if (args[i] == "--halls") hallCount = int.Parse(args[i + 1]);
    else if (args[i] == "--pause-ms") Table.PauseMs = int.Parse(args[i + 1]);
    else if (args[i] == "--action-ms") Table.ActionMs = int.Parse(args[i + 1]);
    else if (args[i] == "--hit-ms") Table.HitMs = int.Parse(args[i + 1]);
    else if (args[i] == "--seed") Table.Seed = int.Parse(args[i + 1]);
    else if (args[i] == "--web-port") webPort = int.Parse(args[i + 1]);
    else if (args[i] == "--dress-config") dressConfig = args[i + 1];
    else if (args[i] == "--dress-life-ms") WebDressConfig.LifeOverrideMs = long.Parse(args[i + 1]);
    else if (args[i] == "--queue-ms") HallService.QueueMs = int.Parse(args[i + 1]);
}
var server = new Server { WebPortSetting = webPort, DressConfigPath = dressConfig };
server.Start(entrancePort, hallPort, hallCount);
Console.WriteLine($"entrance 127.0.0.1:{server.EntrancePort}; web 127.0.0.1:{server.WebPort}; halls " +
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
                foreach (var a in server.Accounts.Values) Console.WriteLine($"{a.Name} chip {a.Chip} money {a.Money}");
                break;
            case "expire": foreach (var s in server.HallSessions()) ChestService.Expire(s); break;
            case "prop":
                if (server.Accounts.TryGetValue(text, out var owner)) { PropService.Give(server, owner); Console.WriteLine($"{owner.Name} wears a wuxing prop"); }
                else Console.WriteLine("prop <account name>");
                break;
            case "resetpassword":
            case "unregister":
                if (server.Accounts.TryGetValue(text, out var marked)) { marked.NextLogon = parts[0]; Console.WriteLine($"{marked.Name}'s next sign-in: {parts[0]}"); }
                else Console.WriteLine(parts[0] + " <account name>");
                break;
            case "win": foreach (var t in Table.All) t.WinOffer = true; break;
            case "auto": foreach (var t in Table.All) t.SetAutoPlay(true); break;
            case "replay": foreach (var t in Table.All) t.ReplayNext = true; break;
            case "drawn": foreach (var t in Table.All) t.DrawnNext = true; break;
            case "grade": foreach (var t in Table.All) t.GradeChange(); break;
            case "greatwin": foreach (var t in Table.All) t.GreatWin(text); break;
            case "tables":
                foreach (var t in Table.All) Console.WriteLine($"{t.Room}: {string.Join(", ", t.Names)} playing {t.Playing}");
                break;
            case "quit": server.Stop(); return;
            case "": break;
            default:
                Console.WriteLine("commands: error <text>, money <text>, guide <text>, expire, prop <name>, resetpassword <name>, unregister <name>, accounts, win, auto, replay, drawn, grade, " +
                    "greatwin [text], tables, quit");
                break;
        }
    }
}
// standard input closed (started in the background): keep serving until the process is stopped
Thread.Sleep(Timeout.Infinite);
