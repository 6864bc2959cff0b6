// Part of the engine stand-in for Unity (UnityEngine): WWW and WWWForm over real HTTP (HttpClient),
// non-blocking: a coroutine yielding a WWW resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public WWWForm() { }
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        // The body as application/x-www-form-urlencoded.
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (var f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static int s_pending;
        readonly string m_url;
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) { m_url = url; Start(new HttpRequestMessage(HttpMethod.Get, url)); }
        public WWW(string url, WWWForm form) { m_url = url; Start(Post(url, form.data)); }
        static HttpRequestMessage Post(string url, byte[] body)
        {
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(body) };
            req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            return req;
        }

        void Start(HttpRequestMessage req)
        {
            Interlocked.Increment(ref s_pending);
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage resp = await s_http.SendAsync(req))
                    {
                        m_bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_error = e.InnerException != null ? e.InnerException.Message : e.Message; }
                finally { m_done = true; Interlocked.Decrement(ref s_pending); }
            });
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        /// <summary>
        /// Empty body: the request keeps running after Dispose, whereas Unity's WWW aborts it and
        /// frees its data.
        /// </summary>
        public void Dispose() { }
    }
}
