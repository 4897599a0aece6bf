/*
 * Stand-ins for UnityEngine.WWW and WWWForm, doing real HTTP through System.Net.Http. A WWW starts
 * its request when it is made: a GET, a POST of form fields, or a POST of raw bytes with headers.
 * isDone turns true when the whole answer has arrived; text, bytes, error and responseHeaders
 * (and texture) are read from it as in the engine (an HTTP status of 400 or more gives an error such as
 * "404 Not Found" and keeps the body in text). Yielding a WWW waits until it is done. A file:// URL
 * reads that file on this machine. The setting UNITY_WWW_MAP points addresses elsewhere: pairs
 * "prefix=replacement" separated by ';' (a URL that starts with prefix is fetched from replacement
 * and the rest of the URL), so that a host the game names can be served on this machine. Dispose
 * aborts the request, and reading text, bytes or error afterwards throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        bool m_Disposed;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>()) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            url = Mapped(url);
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { m_Bytes = File.ReadAllBytes("/" + url.Substring(7).TrimStart('/')); }
                catch (Exception e) { m_Error = e.Message; }
                m_Done = true;
                return;
            }
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Done = true;
                return;
            }
            string contentType = null;
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (request.Content != null)
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
            s_Client.SendAsync(request, m_Cancel.Token).ContinueWith(t => Finish(t));
        }

        static string Mapped(string url)
        {
            string map = System.Environment.GetEnvironmentVariable("UNITY_WWW_MAP");
            if (string.IsNullOrEmpty(map)) return url;
            foreach (string pair in map.Split(';'))
            {
                int at = pair.IndexOf('=');
                if (at > 0 && url.StartsWith(pair.Substring(0, at), StringComparison.Ordinal))
                    return pair.Substring(at + 1) + url.Substring(at);
            }
            return url;
        }

        void Finish(System.Threading.Tasks.Task<HttpResponseMessage> t)
        {
            try
            {
                if (t.IsCanceled) m_Error = "Request aborted";
                else if (t.IsFaulted) m_Error = (t.Exception.InnerException ?? t.Exception).Message;
                else
                {
                    var response = t.Result;
                    var headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_ResponseHeaders = headers;
                    m_Bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if ((int)response.StatusCode >= 400) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }

        public string url { get; private set; }

        public bool isDone { get { return m_Done; } }

        public float progress { get { return m_Done ? 1f : 0f; } }

        public string error { get { NotDisposed(); return m_Done ? m_Error : null; } }

        public byte[] bytes { get { NotDisposed(); return m_Done ? m_Bytes : new byte[0]; } }

        public string text { get { NotDisposed(); return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

        void NotDisposed() { if (m_Disposed) throw new ObjectDisposedException("WWW"); }

        /// <summary>A new texture from the downloaded image: the stand-in's Texture2D reads the bytes
        /// through its LoadImage(byte[]), where it has one.</summary>
        public Texture2D texture
        {
            get
            {
                var t = (Texture2D)Activator.CreateInstance(typeof(Texture2D), true);
                var load = typeof(Texture2D).GetMethod("LoadImage", new[] { typeof(byte[]) });
                if (load != null) load.Invoke(t, new object[] { bytes });
                return t;
            }
        }

        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }

        public override bool keepWaiting { get { return !m_Done; } }

        public void Dispose() { m_Disposed = true; m_Cancel.Cancel(); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>Headers for the request, a new dictionary at each call; Content-Type is that of a url-encoded form.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in m_Fields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }
}
