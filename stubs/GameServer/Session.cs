// Stand-in of the game's servers: one client connection (entrance or hall), messages handled by tag.
using System.Net.Sockets;

namespace GameServer;

public class Session
{
    readonly TcpClient m_Client;
    readonly NetworkStream m_Stream;
    readonly object m_SendLock = new();
    readonly Dictionary<string, Action<List<string>>> m_Handlers = new();

    public Account Account { get; set; }
    public string Name => Account?.Name ?? "?";
    public bool Closed { get; private set; }

    public Session(TcpClient client)
    {
        m_Client = client;
        m_Stream = client.GetStream();
    }

    public void On(string tag, Action<List<string>> handler) => m_Handlers[tag] = handler;

    public void Send(string tag, params object[] fields)
    {
        var list = fields.Select(f => f switch
        {
            bool b => b ? "1" : "0",
            null => string.Empty,
            _ => Convert.ToString(f, System.Globalization.CultureInfo.InvariantCulture)
        }).ToList();
        var record = Wire.Frame(Wire.Pack(tag, list));
        lock (m_SendLock)
        {
            if (Closed) return;
            try { m_Stream.Write(record); }
            catch (Exception) { Close(); }
        }
        Server.Log($"-> {Name} {tag} {string.Join('|', list)}");
    }

    public async Task RunAsync(CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var packet = await Wire.ReadRecordAsync(m_Stream, ct);
                if (packet == null) break;
                var (tag, fields) = Wire.Unpack(packet);
                Server.Log($"<- {Name} {tag} {string.Join('|', fields)}");
                if (m_Handlers.TryGetValue(tag, out var handler))
                {
                    lock (Server.StateLock) handler(fields);
                }
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or ObjectDisposedException) { }
        finally { Close(); }
    }

    public void Close()
    {
        if (Closed) return;
        Closed = true;
        try { m_Client.Close(); } catch (Exception) { }
    }
}
