// Stand-in for the Unity engine: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest, doing real HTTP
// with System.Net.Http. A request runs in the background; isDone turns true when the answer has arrived,
// and the coroutines that wait on it see that at the next frame. This machine has no network beyond its own
// loopback, so a request to any other host fails at once as a network error and is never sent.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    // One HTTP exchange; the fields are written before done is set.
    internal class HttpCall
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        volatile bool done;
        public bool isDone => done;
        public long code;
        public byte[] bytes = new byte[0];
        public string error;
        public bool networkError, httpError;
        readonly CancellationTokenSource cts = new CancellationTokenSource();

        public HttpCall(string url, WWWForm form, int timeoutSeconds)
        {
            if (timeoutSeconds > 0) cts.CancelAfter(timeoutSeconds * 1000);
            Task.Run(async () =>
            {
                try
                {
                    if (!new Uri(url).IsLoopback) throw new HttpRequestException("No route to host outside this machine");
                    var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
                    using var resp = await client.SendAsync(req, cts.Token);
                    bytes = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                    code = (long)resp.StatusCode;
                    if (!resp.IsSuccessStatusCode) { httpError = true; error = "HTTP/1.1 " + code + " " + resp.ReasonPhrase; }
                }
                catch (OperationCanceledException) { networkError = true; error = "Request timeout"; }
                catch (Exception e) { networkError = true; error = e.InnerException?.Message ?? e.Message; }
                done = true;
            });
        }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public void Cancel() { if (!done) cts.Cancel(); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpCall call;
        public WWW(string url) { call = new HttpCall(url, null, 0); }
        public WWW(string url, WWWForm form) { call = new HttpCall(url, form, 0); }
        public override bool keepWaiting => !call.isDone;
        public bool isDone => call.isDone;
        public string error => call.isDone ? call.error : null;
        public string text => call.isDone ? call.text : "";
        public int bytesDownloaded => call.isDone ? call.bytes.Length : 0;
        // Width and height are read from a PNG header; other images are 1 x 1.
        public Texture2D texture
        {
            get
            {
                var b = call.isDone ? call.bytes : new byte[0];
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return new Texture2D(png ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 1, png ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 1);
            }
        }
        public void Dispose() => call.Cancel();
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal HttpCall call;
        public string text => call != null && call.isDone ? call.text : "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly WWWForm form;
        HttpCall call;
        public string url { get; }
        public int timeout;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData ?? new WWWForm());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts a fresh exchange and replaces the previous one. Unity throws an
            // InvalidOperationException when a request is sent a second time.
            call = downloadHandler.call = new HttpCall(url, form, timeout);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        public bool isDone => call != null && call.isDone;
        public bool isNetworkError => isDone && call.networkError;
        public bool isHttpError => isDone && call.httpError;
        public string error => isDone ? call.error : null;
        public long responseCode => isDone ? call.code : 0;
        public void Dispose() => call?.Cancel();
    }
}
