// Stand-in of the game's web services: a small HTTP/1.1 server on 127.0.0.1 (TcpListener based, so port 0 works).
// JSON calls POST {"id","method","params"} and get {"id","result","error"} (error = {"code","message","data"});
// each URL path the client uses has its own table of methods. Plain GETs (dress config, captcha image, agreement,
// CPA events) have handlers of their own. The client's hosts are all pointed here by UNITY_WWW_REDIRECT, so only
// the path tells the services apart.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>One HTTP request as the handlers see it.</summary>
public class WebRequest
{
    public string Method;       // GET / POST
    public string Path;         // without the query
    public Dictionary<string, string> Query = new();
    public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);
    public byte[] Body = Array.Empty<byte>();

    public string Token => Query.TryGetValue("token", out var t) ? t : "";
}

/// <summary>One HTTP answer.</summary>
public class WebResponse
{
    public int Status = 200;
    public string ContentType = "application/json; charset=utf-8";
    public byte[] Body = Array.Empty<byte>();
    public readonly List<(string Name, string Value)> Headers = new();

    public static WebResponse Text(string text, string contentType = "text/plain; charset=utf-8") =>
        new() { ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };

    public static WebResponse NotFound(string what) =>
        new() { Status = 404, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes("not found: " + what) };
}

/// <summary>A JSON call: its id, method and string parameters; the handler fills Result or Error (and may add headers).</summary>
public class WebCall
{
    public WebRequest Request;
    public JsonNode Id;
    public string Method;
    public List<string> Params = new();     // params as text (null params = empty list)
    public bool ParamsNull;
    public JsonNode Result;
    public bool HasResult;
    public int ErrorCode;
    public string ErrorMessage;
    public JsonNode ErrorData;
    public readonly List<(string Name, string Value)> Headers = new();

    public string P(int i) => i < Params.Count ? Params[i] ?? "" : "";
    public void Ok(JsonNode result) { Result = result; HasResult = true; }
    public void Fail(int code, string message, JsonNode data = null) { ErrorCode = code; ErrorMessage = message; ErrorData = data; }
    public bool Failed => ErrorMessage != null;
}

public class WebServer
{
    public const int ErrNoMethod = -32601, ErrBadRequest = -32600, ErrNotSignedIn = 401, ErrRefused = 403, ErrNotFound = 404;

    public static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly Server m_Server;
    readonly Dictionary<string, Dictionary<string, Action<WebCall>>> m_JsonPaths = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, Func<WebRequest, WebResponse>> m_GetPaths = new(StringComparer.OrdinalIgnoreCase);
    TcpListener m_Listener;
    readonly CancellationTokenSource m_Stop = new();

    public WebAccounts Accounts { get; }
    public WebStores Stores { get; }
    public int Port { get; private set; }

    public WebServer(Server server)
    {
        m_Server = server;
        Accounts = new WebAccounts(server, this);
        Stores = new WebStores(server, this);
    }

    /// <summary>Adds a JSON method under a URL path (e.g. "/sso/json/invoke", "login").</summary>
    public void OnJson(string path, string method, Action<WebCall> handler)
    {
        if (!m_JsonPaths.TryGetValue(path, out var methods)) m_JsonPaths[path] = methods = new Dictionary<string, Action<WebCall>>();
        methods[method] = handler;
    }

    /// <summary>Adds a plain GET under a URL path.</summary>
    public void OnGet(string path, Func<WebRequest, WebResponse> handler) => m_GetPaths[path] = handler;

    public int Start(int port)
    {
        m_Listener = new TcpListener(IPAddress.Loopback, port);
        m_Listener.Start();
        Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
        _ = Task.Run(async () =>
        {
            while (!m_Stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await m_Listener.AcceptTcpClientAsync(m_Stop.Token); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(client));
            }
        });
        return Port;
    }

    public void Stop()
    {
        m_Stop.Cancel();
        try { m_Listener?.Stop(); } catch (Exception) { }
    }

    async Task Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 30000;
                var request = await ReadRequest(stream);
                if (request == null) return;
                WebResponse response;
                try { response = Handle(request); }
                catch (Exception e)
                {
                    Server.Log($"web {request.Method} {request.Path}: {e}");
                    response = new WebResponse { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) };
                }
                await WriteResponse(stream, response);
            }
            catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        }
    }

    static async Task<WebRequest> ReadRequest(NetworkStream stream)
    {
        // head: up to the blank line
        var head = new List<byte>();
        var one = new byte[1];
        while (true)
        {
            int n = await stream.ReadAsync(one);
            if (n == 0) return null;
            head.Add(one[0]);
            int c = head.Count;
            if (c >= 4 && head[c - 4] == '\r' && head[c - 3] == '\n' && head[c - 2] == '\r' && head[c - 1] == '\n') break;
            if (c > 65536) return null;
        }
        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
        var first = lines[0].Split(' ');
        if (first.Length < 2) return null;
        var request = new WebRequest { Method = first[0].ToUpperInvariant() };
        var target = first[1];
        if (target.StartsWith("http", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(target, UriKind.Absolute, out var abs))
            target = abs.PathAndQuery;
        int q = target.IndexOf('?');
        request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
        if (q >= 0)
            foreach (var pair in target.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                request.Query[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        foreach (var line in lines.Skip(1))
        {
            int colon = line.IndexOf(':');
            if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        if (request.Headers.TryGetValue("Content-Length", out var lengthText) && int.TryParse(lengthText, out var length) && length > 0)
        {
            if (length > 1 << 20) return null;
            request.Body = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = await stream.ReadAsync(request.Body.AsMemory(read));
                if (n == 0) return null;
                read += n;
            }
        }
        return request;
    }

    static async Task WriteResponse(NetworkStream stream, WebResponse response)
    {
        var sb = new StringBuilder();
        sb.Append($"HTTP/1.1 {response.Status} {ReasonOf(response.Status)}\r\n");
        sb.Append($"Content-Type: {response.ContentType}\r\n");
        sb.Append($"Content-Length: {response.Body.Length}\r\n");
        foreach (var (name, value) in response.Headers) sb.Append($"{name}: {value}\r\n");
        sb.Append("Connection: close\r\n\r\n");
        await stream.WriteAsync(Encoding.UTF8.GetBytes(sb.ToString()));
        await stream.WriteAsync(response.Body);
        await stream.FlushAsync();
    }

    static string ReasonOf(int status) => status switch
    {
        200 => "OK", 400 => "Bad Request", 404 => "Not Found", 405 => "Method Not Allowed", _ => "Internal Server Error"
    };

    WebResponse Handle(WebRequest request)
    {
        if (m_JsonPaths.TryGetValue(request.Path, out var methods) && request.Method == "POST")
            return HandleJson(request, methods);
        if (m_GetPaths.TryGetValue(request.Path, out var get))
        {
            lock (Server.StateLock)
            {
                var response = get(request);
                Server.Log($"web GET {request.Path}{(request.Query.Count > 0 ? "?" + string.Join('&', request.Query.Select(kv => kv.Key + "=" + kv.Value)) : "")} -> {response.Status} {response.Body.Length} bytes");
                return response;
            }
        }
        Server.Log($"web {request.Method} {request.Path} -> 404");
        return WebResponse.NotFound(request.Method + " " + request.Path);
    }

    WebResponse HandleJson(WebRequest request, Dictionary<string, Action<WebCall>> methods)
    {
        var call = new WebCall { Request = request };
        var text = Encoding.UTF8.GetString(request.Body);
        try
        {
            var body = JsonNode.Parse(text) as JsonObject;
            if (body == null) throw new JsonException("not an object");
            call.Id = body["id"]?.DeepClone();
            call.Method = body["method"]?.GetValue<string>() ?? "";
            var prms = body["params"];
            call.ParamsNull = prms == null;
            if (prms is JsonArray array)
                foreach (var p in array)
                    call.Params.Add(p == null ? null : p.GetValueKind() == JsonValueKind.String ? p.GetValue<string>() : p.ToJsonString());
            else if (prms != null)
                call.Params.Add(prms.GetValueKind() == JsonValueKind.String ? prms.GetValue<string>() : prms.ToJsonString());
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
            call.Fail(ErrBadRequest, "请求格式错误: " + e.Message);
        }
        if (!call.Failed)
        {
            if (methods.TryGetValue(call.Method, out var handler))
                lock (Server.StateLock) handler(call);
            else
                call.Fail(ErrNoMethod, "没有这个方法: " + call.Method);
        }
        var reply = new JsonObject { ["id"] = call.Id ?? call.Method };
        if (call.Failed)
        {
            // a failed call without a result leaves "result" out: LitJson cannot put null into a bool/int result
            if (call.HasResult) reply["result"] = call.Result;
            reply["error"] = new JsonObject
            {
                ["code"] = call.ErrorCode, ["message"] = call.ErrorMessage, ["data"] = call.ErrorData ?? ""
            };
        }
        else
        {
            reply["result"] = call.Result;
            reply["error"] = null;
        }
        var json = reply.ToJsonString(JsonOptions);
        Server.Log($"web {request.Path} {call.Method} [{string.Join(", ", call.Params)}]" +
            (request.Token != "" ? $" token {request.Token}" : "") + $" -> {json}");
        var response = new WebResponse { Body = Encoding.UTF8.GetBytes(json) };
        response.Headers.AddRange(call.Headers);
        return response;
    }

    /// <summary>Builds a JSON value from a plain object (anonymous types, arrays, numbers, strings).</summary>
    public static JsonNode ToNode(object value) => JsonSerializer.SerializeToNode(value, JsonOptions);

    public static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
