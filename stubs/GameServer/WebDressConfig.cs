// Stand-in of the game's web services: the server's dress config (the text served as DressConfigs.html, whose
// version the entrance compares with the one the client sends in <ch_Logon>) and the items an account owns.
using System.Globalization;
using System.Text.Json;

namespace GameServer;

/// <summary>One dress of the config: id is the combine key "prefab/meshId/matId".</summary>
public class DressEntry
{
    public string Id;
    public int Sex;
    public string Name;
    public long ValTime;        // ms, -1 = never expires
    public long Price;          // 悟性
    public List<string> Scenes = new();
    public int NeedLevel;
    public string SubType;
    public string Category => WebDressConfig.CategoryOf(Id);
}

/// <summary>A dress or prop an account owns (keyed by id: the combine key for dresses, the prop id for props).</summary>
public class OwnedItem
{
    public string Id;
    public string Category;     // eye / skin / hair / cloth ...
    public string Res;          // combine key worn when equipped
    public long ExpiresAt = -1; // unix ms, -1 = never
    public bool Equipped;
    public bool IsProp;         // a "wuxing" prop of the prop service
    public bool OverdueNotified;

    public long RemainMs(long now) => ExpiresAt < 0 ? -1 : Math.Max(0, ExpiresAt - now);
    public bool Expired(long now) => ExpiresAt >= 0 && ExpiresAt <= now;
}

public class WebDressConfig
{
    public string Text = "";
    public string VersionText = "0";
    public float Version;
    public readonly Dictionary<string, DressEntry> Entries = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>--dress-life-ms: when above 0, the life given to timed dresses and props instead of their own (to see expiry).</summary>
    public static long LifeOverrideMs;

    public static long LifeOf(long valTime) => valTime < 0 ? -1 : LifeOverrideMs > 0 ? LifeOverrideMs : valTime;

    /// <summary>The category of a combine key: the meshId before its '_' ("maleGeneric/cloth_6/mat1" gives "cloth").</summary>
    public static string CategoryOf(string key)
    {
        var parts = (key ?? "").Split('/');
        if (parts.Length != 3) return "";
        int us = parts[1].IndexOf('_');
        return us < 0 ? parts[1] : parts[1].Substring(0, us);
    }

    /// <summary>The default config file: WebDressConfigs.txt beside the program.</summary>
    public static string DefaultPath => Path.Combine(AppContext.BaseDirectory, "WebDressConfigs.txt");

    public static WebDressConfig Load(string path)
    {
        var config = new WebDressConfig();
        if (!File.Exists(path))
        {
            Server.Log($"dress config {path} not found: none served");
            return config;
        }
        config.Text = File.ReadAllText(path).Trim();
        using var doc = JsonDocument.Parse(config.Text);
        var root = doc.RootElement;
        config.VersionText = root.GetProperty("version").GetString() ?? "0";
        float.TryParse(config.VersionText, NumberStyles.Float, CultureInfo.InvariantCulture, out config.Version);
        foreach (var p in root.GetProperty("props").EnumerateArray())
        {
            var entry = new DressEntry
            {
                Id = p.GetProperty("id").GetString(),
                Sex = p.TryGetProperty("sex", out var sex) ? sex.GetInt32() : 1,
                Name = p.TryGetProperty("name", out var name) ? name.GetString() : "",
                ValTime = p.TryGetProperty("val_time", out var vt) ? vt.GetInt64() : -1,
                Price = p.TryGetProperty("price", out var price) ? price.GetInt64() : 0,
                NeedLevel = p.TryGetProperty("need_level", out var lv) ? lv.GetInt32() : 0,
                SubType = p.TryGetProperty("sub_type", out var st) ? st.GetString() : ""
            };
            if (p.TryGetProperty("scenes", out var scenes))
                foreach (var s in scenes.EnumerateArray()) entry.Scenes.Add(s.GetString());
            config.Entries[entry.Id] = entry;
        }
        return config;
    }

    /// <summary>Whether the client's version (as sent in &lt;ch_Logon&gt;, float text) is older than this config's.</summary>
    public bool IsNewerThan(string clientVersion)
    {
        if (Text.Length == 0) return false;
        if (!float.TryParse(clientVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) v = 0;
        return Version > v + 0.0001f;
    }
}

/// <summary>The &lt;sh_Avatar_Item&gt; fields (name, category, combine key, remain ms) of what an account wears.</summary>
public static class AvatarRows
{
    public static IEnumerable<object[]> Of(Account account)
    {
        var now = WebServer.NowMs;
        foreach (var item in account.Items.Values.Where(i => i.Equipped))
            yield return new object[] { account.Name, item.Category, item.Res, item.RemainMs(now) };
    }
}
