// Stand-in of the Unity 4.6 engine: WWW does real HTTP with HttpClient and can be yielded on in a coroutine.
// The environment variable UNITY_WWW_REDIRECT ("host1=127.0.0.1:8080,host2=..." or "*=127.0.0.1:8080") rewrites the
// host:port of the URLs (and https to http), so the web services the scripts name are reached on this machine's stand-in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_IsDone;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        string m_Charset;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        bool m_Disposed;
        object m_Texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string target = Redirect(url);
            Task.Run(() => Run(target, postData, headers));
        }

        /// <summary>Applies UNITY_WWW_REDIRECT to a URL.</summary>
        public static string Redirect(string url)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT");
            if (string.IsNullOrEmpty(setting) || url == null) return url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            string hostPort = uri.Host + ":" + uri.Port;
            string target = null;
            foreach (string pair in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) continue;
                string from = pair.Substring(0, eq).Trim(), to = pair.Substring(eq + 1).Trim();
                if (string.Equals(from, uri.Host, StringComparison.OrdinalIgnoreCase) || string.Equals(from, hostPort, StringComparison.OrdinalIgnoreCase)) { target = to; break; }
                if (from == "*" && target == null) target = to;
            }
            if (target == null) return url;
            UriBuilder b = new UriBuilder(uri);
            if (b.Scheme == Uri.UriSchemeHttps) b.Scheme = Uri.UriSchemeHttp; // the stand-ins speak plain HTTP
            int colon = target.LastIndexOf(':');
            int port;
            if (colon > 0 && int.TryParse(target.Substring(colon + 1), out port)) { b.Host = target.Substring(0, colon); b.Port = port; }
            else { b.Host = target; b.Port = -1; }
            return b.Uri.AbsoluteUri;
        }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                string contentType = null;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                        if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                        if (string.IsNullOrEmpty(h.Value)) continue;
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> rh = new Dictionary<string, string>();
                    rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = Last(h.Value);
                    foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = Last(h.Value);
                    m_Charset = resp.Content.Headers.ContentType != null ? resp.Content.Headers.ContentType.CharSet : null;
                    m_ResponseHeaders = rh;
                    m_Bytes = body;
                    if ((int)resp.StatusCode >= 400) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = m_Disposed ? "Aborted" : "Request timeout";
            }
            catch (HttpRequestException ex)
            {
                m_Error = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            catch (Exception ex)
            {
                m_Error = ex.Message;
            }
            finally
            {
                m_IsDone = true;
            }
        }

        static string Last(IEnumerable<string> values)
        {
            string last = null;
            foreach (string v in values) last = v;
            return last ?? "";
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_IsDone; } }

        /// <summary>
        /// While the request runs this reports a fixed 0.5, and 1 once it is done, unlike Unity,
        /// whose progress rises with the share of the response received so far; uploadProgress
        /// below does the same.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0.5f; } }

        public float uploadProgress { get { return m_IsDone ? 1f : 0.5f; } }

        /// <summary>
        /// Reads 0 until the whole response is in, unlike Unity, which counts bytes as they arrive.
        /// </summary>
        public int bytesDownloaded { get { return m_IsDone ? m_Bytes.Length : 0; } }

        /// <summary>null when the request went well; else the error text (e.g. "404 Not Found").</summary>
        public string error
        {
            get
            {
                if (!m_IsDone) return null;
                return m_Error;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!m_IsDone) throw new UnityException("WWW is not ready downloading yet");
                return m_Bytes;
            }
        }

        public string text
        {
            get
            {
                if (!m_IsDone) throw new UnityException("WWW is not ready downloading yet");
                Encoding enc = Encoding.UTF8;
                if (!string.IsNullOrEmpty(m_Charset))
                {
                    try { enc = Encoding.GetEncoding(m_Charset.Trim('"')); } catch { enc = Encoding.UTF8; }
                }
                byte[] b = m_Bytes;
                int start = (enc is UTF8Encoding && b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) ? 3 : 0;
                return enc.GetString(b, start, b.Length - start);
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!m_IsDone) throw new UnityException("WWW is not finished downloading yet");
                return m_ResponseHeaders;
            }
        }

        /// <summary>The downloaded image as a texture (a placeholder texture carrying the bytes: images are not decoded).</summary>
        public Texture2D texture
        {
            get
            {
                if (!m_IsDone) throw new UnityException("WWW is not ready downloading yet");
                // The texture is made once and the same object is handed back on every later read,
                // unlike Unity, where each read of texture allocates a new Texture2D with the
                // downloaded image decoded into it.
                if (m_Texture == null)
                {
                    Texture2D t = new Texture2D(2, 2);
                    t.name = m_Url;
                    m_Texture = t;
                }
                return (Texture2D)m_Texture;
            }
        }

        public void Dispose()
        {
            m_Disposed = true;
            if (!m_IsDone) m_Cancel.Cancel();
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            return System.Web.HttpUtility.UrlEncode(s, e ?? Encoding.UTF8);
        }

        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            return System.Web.HttpUtility.UrlDecode(s, e ?? Encoding.UTF8);
        }
    }
}
