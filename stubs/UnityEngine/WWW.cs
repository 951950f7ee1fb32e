// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (GET without a body, POST with one); a setting sends hosts named in the code to this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
            }
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task run;
        byte[] body;
        string failure;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string target = Redirect(url);
            run = Task.Run(() => Fetch(target, postData, headers));
            EngineHost.Track(run);
        }

        // Hosts that the code names, sent to another base URL (a stand-in on this machine): host → base.
        public static readonly Dictionary<string, string> hostRedirects = new Dictionary<string, string>();

        static string Redirect(string url)
        {
            Uri uri;
            string target;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && hostRedirects.TryGetValue(uri.Host, out target))
                return target + uri.PathAndQuery.TrimStart('/');
            return url;
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    body = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                body = new byte[0];
            }
        }

        public string url { get; }
        public bool isDone { get { return run.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 to 1 when the task ends; Unity reports fractions of the download as it
        /// goes.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { Wait(); return failure; } }
        public byte[] bytes { get { Wait(); return body ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        // Nothing is decoded or drawn: a downloaded image is a blank texture.
        public Texture2D texture { get { Wait(); return new Texture2D(); } }
        void Wait() { run.Wait(); }
        /// <summary>
        /// Does nothing, so a running request goes on; Unity's Dispose aborts an unfinished
        /// download.
        /// </summary>
        public void Dispose() { }
    }
}
