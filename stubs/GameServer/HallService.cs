// Stand-in of the game's hall server: hall sign-in, queue and keep-alive.
namespace GameServer;

public class HallService
{
    readonly Server m_Server;
    readonly Hall m_Hall;
    readonly Session m_Session;

    public HallService(Server server, Hall hall, Session session)
    {
        m_Server = server;
        m_Hall = hall;
        m_Session = session;
        session.On("<ch_Logon>", Logon);
        session.On("<ch_Queue>", Queue);
        session.On("<ch_Living>", _ => { });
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

    void Queue(List<string> f)
    {
        bool queued = f.ElementAtOrDefault(0) == "1";
        m_Session.Send("<sh_Queue_Self>", queued);
    }
}
