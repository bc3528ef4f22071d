// Stand-in of the game's web services: the sign-in service (login-start / login / valid-user, token in the
// nornerio-token cookie), avatar creation, and the account-registration service (user-name check, real name and
// ID number checks, agreement, captcha, register). Registered accounts sign in at the entrance with their password.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer;

public class WebAccounts
{
    /// <summary>A sign-in session: a token handed out by login-start (or must-with-vercode), signed in by login.</summary>
    class SsoToken
    {
        public string Token;
        public string Salt;
        public string User;         // set once login succeeds
        public long SignedInAt;
        public string CaptchaKey;   // registration: the captcha this token asked for
        public bool CaptchaPassed;
    }

    class Captcha
    {
        public string Key;
        public string Code;
        public string Token;
    }

    /// <summary>How long a signed-in token stays valid on the server (the client re-checks after 120 s).</summary>
    public const long TokenLifeMs = 30 * 60 * 1000;
    public const int AgreementVersion = 2;
    public const string AgreementText =
        "碰胡子用户注册协议\n\n" +
        "一、注册的帐号只供本人使用，请妥善保管密码。\n" +
        "二、请如实填写姓名与身份证号码，它们用于防沉迷与找回帐号。\n" +
        "三、游戏内的筹码、悟性和道具仅限游戏内使用，不可兑换为现金。\n" +
        "四、请文明游戏，不得利用游戏从事违法活动。\n";

    /// <summary>The code every new captcha gets (tests type it); null: a random one, printed on the console.</summary>
    public string CaptchaCode;

    readonly Server m_Server;
    readonly Dictionary<string, SsoToken> m_Tokens = new();
    readonly Dictionary<string, Captcha> m_Captchas = new();

    public WebAccounts(Server server, WebServer web)
    {
        m_Server = server;
        const string sso = "/sso/json/invoke";
        web.OnJson(sso, "login-start", LoginStart);
        web.OnJson(sso, "login", Login);
        web.OnJson(sso, "valid-user", ValidUser);
        web.OnJson("/json/invoke", "create-avatar", CreateAvatar);

        const string acc = "/acc/json/invoke";
        web.OnJson(acc, "username-suggests", UserNameSuggests);
        web.OnJson(acc, "valid-realname?", ValidRealName);
        web.OnJson(acc, "valid-id-number?", ValidIdNumber);
        web.OnJson(acc, "registration-agreement-version", c => c.Ok(AgreementVersion));
        web.OnJson(acc, "must-with-vercode", MustWithVercode);
        web.OnJson(acc, "check-vercode", CheckVercode);
        web.OnJson(acc, "user-register-activate", c => Register(c, false));
        web.OnJson(acc, "foreign-user-register-activate", c => Register(c, true));
        web.OnGet("/vcode/fetch-yzm", CaptchaImage);
        web.OnGet("/guide/registration-agreement.txt", _ => WebResponse.Text(AgreementText));
    }

    static string NewId(int bytes) => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(bytes));

    SsoToken NewToken(WebCall call)
    {
        var t = new SsoToken { Token = NewId(16) };
        m_Tokens[t.Token] = t;
        call.Headers.Add(("Set-Cookie", $"nornerio-token={t.Token}; Path=/; HttpOnly"));
        return t;
    }

    /// <summary>The account signed in with the call's ?token=, which must be the user named in params[0].</summary>
    public Account SignedIn(WebCall call)
    {
        if (!m_Tokens.TryGetValue(call.Request.Token, out var t) || t.User == null ||
            WebServer.NowMs - t.SignedInAt > TokenLifeMs)
        {
            call.Fail(WebServer.ErrNotSignedIn, "登录已失效，请重新登录");
            return null;
        }
        if (!string.Equals(t.User, call.P(0), StringComparison.OrdinalIgnoreCase) ||
            !m_Server.Accounts.TryGetValue(t.User, out var account))
        {
            call.Fail(WebServer.ErrRefused, "帐号与登录用户不符");
            return null;
        }
        return account;
    }

    // ---- sign-in ----

    void LoginStart(WebCall call)
    {
        var t = NewToken(call);
        t.Salt = NewId(8);
        call.Ok(t.Salt);
    }

    /// <summary>params [user, md5hex(lower(user + md5hex(lower(pwd)) + salt))]; the account keeps md5hex(lower(pwd)).</summary>
    void Login(WebCall call)
    {
        var user = call.P(0);
        if (!m_Tokens.TryGetValue(call.Request.Token, out var t) || t.Salt == null)
        {
            call.Fail(WebServer.ErrNotSignedIn, "登录凭证无效，请重试");
            return;
        }
        if (!m_Server.Accounts.TryGetValue(user, out var account))
        {
            call.Fail(WebServer.ErrRefused, "帐号不存在");
            return;
        }
        var expected = Server.Md5Hex((user + account.PasswordMd5 + t.Salt).ToLowerInvariant());
        if (!string.Equals(expected, call.P(1), StringComparison.OrdinalIgnoreCase))
        {
            call.Fail(WebServer.ErrRefused, "用户名或密码错误");
            return;
        }
        t.User = account.Name;
        t.SignedInAt = WebServer.NowMs;
        call.Ok(new JsonObject { ["username"] = user });
    }

    void ValidUser(WebCall call)
    {
        if (!m_Tokens.TryGetValue(call.Request.Token, out var t) || t.User == null ||
            WebServer.NowMs - t.SignedInAt > TokenLifeMs)
        {
            call.Fail(WebServer.ErrNotSignedIn, "登录已失效");
            return;
        }
        call.Ok(new JsonObject { ["username"] = t.User.ToLowerInvariant() });
    }

    // ---- avatar creation ----

    static readonly string[] CreateOrder = { "eye", "skin", "hair", "cloth" };

    /// <summary>params [user, scene, eye, skin, hair, cloth] → [{id, type, val_time}] for the stored items.</summary>
    void CreateAvatar(WebCall call)
    {
        var account = SignedIn(call);
        if (account == null) return;
        if (account.Items.Values.Any(i => i.Equipped))
        {
            call.Fail(WebServer.ErrRefused, "形象已经创建过了");
            return;
        }
        var scene = call.P(1);
        var config = m_Server.DressConfig;
        var entries = new List<DressEntry>();
        for (int i = 0; i < CreateOrder.Length; i++)
        {
            var key = call.P(2 + i);
            if (!config.Entries.TryGetValue(key, out var entry) || entry.Category != CreateOrder[i] ||
                !entry.Scenes.Contains(scene) || entry.Sex != account.Sex)
            {
                call.Fail(WebServer.ErrRefused, $"不能选择这个形象部件: {key}");
                return;
            }
            entries.Add(entry);
        }
        var now = WebServer.NowMs;
        var rows = new JsonArray();
        foreach (var entry in entries)
        {
            long life = WebDressConfig.LifeOf(entry.ValTime);
            var item = new OwnedItem
            {
                Id = entry.Id, Category = entry.Category, Res = entry.Id, Equipped = true,
                ExpiresAt = life < 0 ? -1 : now + life
            };
            account.Items[item.Id] = item;
            rows.Add(new JsonObject { ["id"] = item.Res, ["type"] = item.Category, ["val_time"] = item.RemainMs(now) });
        }
        Server.Log($"avatar created for {account.Name}: {string.Join(", ", entries.Select(e => e.Id))}");
        call.Ok(rows);
    }

    // ---- registration ----

    static readonly Regex UserNamePattern = new(@"^[A-Za-z][A-Za-z0-9_]{3,15}$");
    static readonly Regex RealNamePattern = new(@"^([\u4e00-\u9fa5·]{2,15}|[A-Za-z][A-Za-z .]{1,39})$");

    bool NameTaken(string name) => m_Server.Accounts.ContainsKey(name);

    /// <summary>params [userName, recommendLength]; the answer rides in error.data {available, list} as the client reads it.</summary>
    void UserNameSuggests(WebCall call)
    {
        var name = call.P(0).Trim();
        bool wellFormed = UserNamePattern.IsMatch(name);
        bool available = wellFormed && !NameTaken(name);
        var list = new JsonArray();
        if (!available)
        {
            var stem = wellFormed ? name : Regex.Replace(name, "[^A-Za-z0-9_]", "");
            if (stem.Length == 0 || !char.IsLetter(stem[0])) stem = "u" + stem;
            if (stem.Length > 12) stem = stem.Substring(0, 12);
            for (int n = 1; list.Count < 3 && n < 10000; n++)
            {
                var candidate = stem + (n * 7 + name.Length).ToString();
                if (UserNamePattern.IsMatch(candidate) && !NameTaken(candidate)) list.Add(candidate);
            }
        }
        string message = available ? "该用户名可以注册" : wellFormed ? "该用户名已被注册" : "用户名须以字母开头，由4-16位字母、数字或下划线组成";
        // the client shows only error.message, so the suggestions are named there too
        if (list.Count > 0) message += "，可以使用：" + string.Join("、", list.Select(n => (string)n));
        call.Fail(available ? 0 : 1, message, new JsonObject { ["available"] = available, ["list"] = list });
    }

    void ValidRealName(WebCall call)
    {
        var name = call.P(0).Trim();
        call.Ok(RealNamePattern.IsMatch(name));
        if (!RealNamePattern.IsMatch(name)) call.Fail(1, "请填写真实姓名（2-15个汉字）");
    }

    /// <summary>An 18-digit number (birth date and ISO 7064 mod 11-2 check character) or an old 15-digit one.</summary>
    public static bool IsIdNumber(string id)
    {
        id = id.Trim().ToUpperInvariant();
        if (Regex.IsMatch(id, @"^\d{15}$"))
            return DateTime.TryParseExact("19" + id.Substring(6, 6), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out _);
        if (!Regex.IsMatch(id, @"^\d{17}[\dX]$")) return false;
        if (!DateTime.TryParseExact(id.Substring(6, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var birth) ||
            birth > DateTime.Today || birth.Year < 1900) return false;
        int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        int sum = 0;
        for (int i = 0; i < 17; i++) sum += (id[i] - '0') * weights[i];
        return "10X98765432"[sum % 11] == id[17];
    }

    void ValidIdNumber(WebCall call)
    {
        bool valid = IsIdNumber(call.P(0));
        call.Ok(valid);
        if (!valid) call.Fail(1, "身份证号码不正确");
    }

    /// <summary>A new registration token (cookie) with a new captcha; the result is the captcha key for fetch-yzm.</summary>
    void MustWithVercode(WebCall call)
    {
        var t = NewToken(call);
        var captcha = new Captcha { Key = NewId(8), Token = t.Token, Code = CaptchaCode ?? RandomNumberGenerator.GetInt32(0, 10000).ToString("D4") };
        m_Captchas[captcha.Key] = captcha;
        t.CaptchaKey = captcha.Key;
        Server.Log($"captcha {captcha.Key}: {captcha.Code}");
        call.Ok(captcha.Key);
    }

    void CheckVercode(WebCall call)
    {
        bool valid = m_Tokens.TryGetValue(call.Request.Token, out var t) && t.CaptchaKey != null &&
                     m_Captchas.TryGetValue(t.CaptchaKey, out var captcha) &&
                     string.Equals(captcha.Code, call.P(0).Trim(), StringComparison.OrdinalIgnoreCase);
        if (t != null) t.CaptchaPassed = valid;
        call.Ok(valid);
    }

    /// <summary>Domestic: [userName, md5(lower(pwd)), realName, idNumber, ext]; oversea: [userName, md5, sex, "43", ext].</summary>
    void Register(WebCall call, bool overSea)
    {
        call.Ok(false);
        var name = call.P(0).Trim();
        var pwdMd5 = call.P(1).ToLowerInvariant();
        if (!m_Tokens.TryGetValue(call.Request.Token, out var t) || !t.CaptchaPassed)
        {
            call.Fail(1, "验证码不正确，请重新输入");
            return;
        }
        if (!UserNamePattern.IsMatch(name) || NameTaken(name))
        {
            call.Fail(2, "该用户名不能注册");
            return;
        }
        if (!Regex.IsMatch(pwdMd5, "^[0-9a-f]{32}$"))
        {
            call.Fail(3, "密码格式错误");
            return;
        }
        var account = new Account { Name = name, PasswordMd5 = pwdMd5 };
        if (overSea)
        {
            // sex is the client's TSex (0 女, 1 男); accounts keep the dress config's (1 男, 2 女)
            if (call.P(3) != "43" || !int.TryParse(call.P(2), out var sex) || sex < 0 || sex > 1)
            {
                call.Fail(4, "资料不完整");
                return;
            }
            account.Sex = sex == 1 ? 1 : 2;
            account.RegionId = call.P(3);
        }
        else
        {
            if (!RealNamePattern.IsMatch(call.P(2).Trim()))
            {
                call.Fail(4, "请填写真实姓名");
                return;
            }
            if (!IsIdNumber(call.P(3)))
            {
                call.Fail(5, "身份证号码不正确");
                return;
            }
            account.RealName = call.P(2).Trim();
            account.IdNumber = call.P(3).Trim().ToUpperInvariant();
            // 身份证第17位：奇数为男，偶数为女
            var id = account.IdNumber;
            int sexDigit = id.Length == 18 ? id[16] - '0' : id[14] - '0';
            account.Sex = sexDigit % 2 == 1 ? 1 : 2;
        }
        account.RegisterInfo = call.P(4);
        m_Server.Accounts[name] = account;
        t.CaptchaPassed = false;
        m_Captchas.Remove(t.CaptchaKey ?? "");
        Server.Log($"registered {name} (sex {account.Sex})");
        call.Ok(true);
    }

    // ---- captcha image: the code's digits drawn in a 3x5 font, as a PNG ----

    static readonly string[] Digits =
    {
        "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
        "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111"
    };

    WebResponse CaptchaImage(WebRequest request)
    {
        if (!request.Query.TryGetValue("key", out var key) || !m_Captchas.TryGetValue(key, out var captcha))
            return WebResponse.NotFound("captcha " + key);
        const int scale = 6, pad = 6;
        int w = pad * 2 + captcha.Code.Length * 4 * scale, h = pad * 2 + 5 * scale;
        var pixels = new byte[w * h];   // 0 = background, 1 = ink
        for (int c = 0; c < captcha.Code.Length; c++)
        {
            var glyph = Digits[captcha.Code[c] - '0'];
            for (int gy = 0; gy < 5; gy++)
            for (int gx = 0; gx < 3; gx++)
                if (glyph[gy * 3 + gx] == '1')
                    for (int y = 0; y < scale; y++)
                    for (int x = 0; x < scale; x++)
                        pixels[(pad + gy * scale + y) * w + pad + (c * 4 + gx) * scale + x] = 1;
        }
        return new WebResponse { ContentType = "image/png", Body = Png(w, h, pixels) };
    }

    /// <summary>A grey-scale PNG of w*h pixels (1 = dark ink on a light ground).</summary>
    static byte[] Png(int w, int h, byte[] pixels)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < h; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < w; x++) raw.WriteByte(pixels[y * w + x] == 1 ? (byte)40 : (byte)235);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var ihdr = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        ihdr[8] = 8;    // bit depth; colour type 0 (grey), no interlace
        Chunk(png, "IHDR", ihdr);
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var len = new byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(len, data.Length);
        s.Write(len);
        var typeBytes = Encoding.ASCII.GetBytes(type);
        s.Write(typeBytes);
        s.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (var b in typeBytes.Concat(data))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        var c = new byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(c, ~crc);
        s.Write(c);
    }
}
