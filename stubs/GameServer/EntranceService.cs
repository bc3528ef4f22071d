// Stand-in of the game's entrance (login) server: sign-in (or the refusal the console marked: resetpassword, unregister),
// player info, the avatar rows (or create_avatar for an account that has none yet), dress-config and dress-expiry
// notices, and the server list.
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

    /// <summary>&lt;ch_Logon&gt; name, md5hex32(lower(password)), clientVersion, gameSign, deviceInfo, dressConfigVersion.</summary>
    void Logon(List<string> f)
    {
        var name = f.ElementAtOrDefault(0) ?? "";
        var pwd = (f.ElementAtOrDefault(1) ?? "").ToLowerInvariant();
        var dressVersion = f.ElementAtOrDefault(5) ?? "";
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
        if (account.NextLogon != null)
        {
            m_Session.Send("<sh_Logon>", account.NextLogon);
            account.NextLogon = null;
            return;
        }
        m_Session.Account = account;
        var now = WebServer.NowMs;
        var worn = account.Items.Values.Where(i => i.Equipped).ToList();
        m_Session.Send("<sh_Logon>", worn.Count == 0 ? "create_avatar" : "success", "", 5000, 10, "1.00");
        m_Session.Send("<sh_Player_Info>", Server.PlayerInfo(account));
        if (worn.Count > 0)
        {
            m_Session.Send("<sh_Avatar_Start>", account.Name);
            foreach (var row in AvatarRows.Of(account))
                m_Session.Send("<sh_Avatar_Item>", row);
            m_Session.Send("<sh_Avatar_End>");
        }
        if (m_Server.DressConfig.IsNewerThan(dressVersion))
            m_Session.Send("<sh_Dress_Config_Updated>");
        foreach (var item in worn.Where(i => i.Expired(now)))
        {
            m_Server.DressConfig.Entries.TryGetValue(item.Res, out var entry);
            var what = item.IsProp ? m_Server.Web.Stores.PropOffers.FirstOrDefault(o => o.Id == item.Id)?.Name : entry?.Name;
            m_Session.Send("<sh_Avatar_Overdue_Msg>", !item.OverdueNotified, item.Category, item.Res,
                $"您的{what ?? item.Category}已经过期，可以到商店续费或重新购买。", "SilverDressStore");
            item.OverdueNotified = true;
        }
        foreach (var hall in m_Server.Halls)
            m_Session.Send("<sh_SI>", hall.Name, "127.0.0.1", hall.Port, hall.Multiple, hall.MaxPersons,
                hall.Sessions.Count(s => !s.Closed), "", hall.LeastMoney);
        m_Session.Send("<sh_Server_Finish>");
    }
}
