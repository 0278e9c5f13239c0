// Stand-in for Unity's web requests (UnityWebRequest, UnityWebRequestTexture, WWWForm, download handlers):
// real HTTP through HttpClient; a coroutine that yields the request resumes when the reply is in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string name, byte[] data, string file, string mime)> Files = new List<(string, byte[], string, string)>();
        public void AddField(string name, string value) => Fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        internal HttpContent Content()
        {
            if (Files.Count == 0) return new FormUrlEncodedContent(Fields);
            var m = new MultipartFormDataContent();
            foreach (var f in Fields) m.Add(new StringContent(f.Value), f.Key);
            foreach (var f in Files) m.Add(new ByteArrayContent(f.data), f.name, f.file);
            return m;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        internal virtual void Received(byte[] bytes) { data = bytes; isDone = true; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest Request;
        public override bool isDone => Request.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// This stub sends every request through one shared HttpClient with a fixed 30-second
        /// timeout, while Unity's requests have no timeout unless one is set.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private Task _task;
        private WWWForm _form;
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        /// <summary>
        /// Progress here jumps from 0 to 1 only when the reply is in, whereas Unity reports the
        /// fraction downloaded while the download runs.
        /// </summary>
        public float downloadProgress => isDone ? 1 : 0;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { _form = form };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (_form != null) msg.Content = _form.Content();
                    foreach (var h in _headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using var reply = await Client.SendAsync(msg);
                    responseCode = (long)reply.StatusCode;
                    var bytes = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) { isHttpError = true; error = "HTTP/1.1 " + responseCode + " " + reply.ReasonPhrase; }
                    downloadHandler.Received(bytes);
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                }
                finally { isDone = true; }
            });
            return new UnityWebRequestAsyncOperation { Request = this };
        }
        /// <summary>
        /// Disposing does nothing in this stub; Unity's Dispose releases the request and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
