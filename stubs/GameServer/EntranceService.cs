// Stand-in of the game's entrance (login) server: sign-in, player info and the server list.
namespace GameServer;

public class EntranceService
{
    readonly Server m_Server;
    readonly Session m_Session;

    public EntranceService(Server server, Session session)
    {
        m_Server = server;
        m_Session = session;
        session.On("<ch_Logon>", Logon);
    }

    void Logon(List<string> f)
    {
        var name = f.ElementAtOrDefault(0) ?? "";
        var pwd = (f.ElementAtOrDefault(1) ?? "").ToLowerInvariant();
        if (!m_Server.Accounts.TryGetValue(name, out var account))
        {
            account = new Account { Name = name, PasswordMd5 = pwd };
            m_Server.Accounts[name] = account;
            Server.Log($"new account {name}");
        }
        else if (account.PasswordMd5 != pwd)
        {
            m_Session.Send("<s_Error>", "用户名或密码错误");
            return;
        }
        m_Session.Account = account;
        m_Session.Send("<sh_Logon>", "success", "", 5000, 10, "1.00");
        m_Session.Send("<sh_Player_Info>", Server.PlayerInfo(account));
        foreach (var hall in m_Server.Halls)
            m_Session.Send("<sh_SI>", hall.Name, "127.0.0.1", hall.Port, hall.Multiple, hall.MaxPersons,
                hall.Sessions.Count(s => !s.Closed), "", hall.LeastMoney);
        m_Session.Send("<sh_Server_Finish>");
    }
}
