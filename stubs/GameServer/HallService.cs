// Stand-in of the game's hall server: hall sign-in, queue and keep-alive; the queue seats the player at a table
// (Table.cs) whose room messages come over this same connection.
namespace GameServer;

public class HallService
{
    readonly Server m_Server;
    readonly Hall m_Hall;
    readonly Session m_Session;
    Table m_Table;

    public HallService(Server server, Hall hall, Session session)
    {
        m_Server = server;
        m_Hall = hall;
        m_Session = session;
        session.On("<ch_Logon>", Logon);
        session.On("<ch_Queue>", Queue);
        session.On("<ch_Living>", _ => { });
        session.On("<c_Delay>", _ => { });
        _ = new ChestService(session);
        _ = new PropService(server, session);
        foreach (var tag in new[] { "<cg_Da_Pai>", "<cg_Eat_Pai>", "<cg_Pen_Pai>", "<cg_Win_Pai>", "<cg_Null_Pai>" })
        {
            var t = tag;
            session.On(t, f => m_Table?.Post(t, f));
        }
        session.On("<cg_Qiju_Start>", _ => m_Table?.RequestStart());
        session.On("<cg_Qiju_PlayerOut>", _ => { m_Table?.Leave(); m_Table = null; });
        session.On("<cg_Chat>", f => m_Table?.Chat(f.ElementAtOrDefault(1) ?? "", f.ElementAtOrDefault(2) ?? ""));
        session.On("<cg_Svr_Replace>", f => m_Table?.SetAutoPlay(f.ElementAtOrDefault(2) == "1"));
    }

    void Logon(List<string> f)
    {
        var name = f.ElementAtOrDefault(0) ?? "";
        var pwd = (f.ElementAtOrDefault(1) ?? "").ToLowerInvariant();
        if (!m_Server.Accounts.TryGetValue(name, out var account) || account.PasswordMd5 != pwd)
        {
            m_Session.Send("<sh_Logon>", "fail");
            return;
        }
        m_Session.Account = account;
        m_Hall.Sessions.Add(m_Session);
        m_Session.Send("<sh_Logon>", "success");
        m_Session.Send("<sh_UI>", Server.PlayerInfo(account));
        m_Session.Send("<sh_Init_Finish>");
    }

    /// <summary>--queue-ms N: how long a player waits in the queue before the seat (0: seated at once).</summary>
    public static int QueueMs;
    bool m_Queued;

    /// <summary>&lt;ch_Queue&gt; 1 seats the player at a new table (or readies it at its table); 0 leaves the queue.</summary>
    void Queue(List<string> f)
    {
        bool queued = f.ElementAtOrDefault(0) == "1";
        m_Queued = queued;
        m_Session.Send("<sh_Queue_Self>", queued);
        if (!queued || m_Session.Account == null) return;
        if (m_Table != null && !m_Table.Closed)
        {
            m_Table.RequestStart();
            return;
        }
        if (QueueMs <= 0)
        {
            Seat();
            return;
        }
        _ = Task.Delay(QueueMs).ContinueWith(_ =>
        {
            lock (Server.StateLock)
                if (m_Queued && m_Table == null && !m_Session.Closed) Seat();
        });
    }

    void Seat()
    {
        m_Table = new Table(m_Session, m_Hall);
        m_Table.Seat();
    }
}
