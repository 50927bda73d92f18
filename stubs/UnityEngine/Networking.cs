// Stand-in for the Unity engine (UnityEngine.Networking, WWW, WWWForm): real HTTP and file reads on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    // One transfer on a background task; the main thread only polls isDone and then reads the results.
    internal sealed class WebTransfer
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        public long code;
        public byte[] data;
        public string error;
        public bool networkError;
        long received, total;
        volatile bool done, aborted;

        public WebTransfer(string url, string method, byte[] body, int timeoutSeconds)
        {
            if (timeoutSeconds > 0)
            {
                cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            }
            IsLocal = url != null && (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url));
            task = Task.Run(() => Run(url, method, body));
        }

        public bool IsLocal { get; }

        public bool IsDone
        {
            get { return done; }
        }

        public float Progress
        {
            get
            {
                long t = Interlocked.Read(ref total);
                return done ? 1f : t > 0 ? (float)Interlocked.Read(ref received) / t : 0f;
            }
        }

        public void Wait()
        {
            task.Wait();
        }

        public void Cancel()
        {
            aborted = true;
            cancel.Cancel();
        }

        async Task Run(string url, string method, byte[] body)
        {
            try
            {
                if (IsLocal)
                {
                    string path = url;
                    if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    {
                        // Any number of slashes after "file:", as Unity accepts "file:///" + "/abs/path".
                        path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                        path = Path.IsPathRooted(path) ? path : "/" + path;
                    }
                    data = await File.ReadAllBytesAsync(path, cancel.Token);
                    code = 200;
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? 0);
                        MemoryStream buffer = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                        {
                            byte[] chunk = new byte[65536];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, n);
                                Interlocked.Add(ref received, n);
                            }
                        }
                        data = buffer.ToArray();
                        code = (long)response.StatusCode;
                        if (code >= 400)
                        {
                            error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Fail(aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                Fail("Cannot resolve destination host");
            }
            catch (Exception)
            {
                Fail("Cannot connect to destination host");
            }
            finally
            {
                done = true;
            }
        }

        void Fail(string message)
        {
            code = 0;
            data = null;
            networkError = true;
            error = message;
        }
    }

    public class DownloadHandler
    {
        internal WebTransfer transfer;

        internal DownloadHandler()
        {
        }

        public byte[] data
        {
            get { return transfer != null && transfer.IsDone ? transfer.data : null; }
        }

        public string text
        {
            get
            {
                byte[] bytes = data;
                return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
            }
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        AudioClip clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            uri = url;
        }

        public AudioClip audioClip
        {
            get
            {
                if (clip == null && data != null)
                {
                    clip = AudioClip.FromFileBytes(data, Path.GetFileNameWithoutExtension(uri));
                }
                return clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone
        {
            get { return webRequest.isDone; }
        }

        public override float progress
        {
            get { return webRequest.downloadProgress; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        byte[] body;
        WebTransfer transfer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }

        public string method { get; set; }

        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone
        {
            get { return transfer != null && transfer.IsDone; }
        }

        public string error
        {
            get { return isDone ? transfer.error : null; }
        }

        public long responseCode
        {
            get { return isDone ? transfer.code : -1; }
        }

        public bool isNetworkError
        {
            get { return isDone && transfer.networkError; }
        }

        public bool isHttpError
        {
            get { return isDone && !transfer.networkError && transfer.code >= 400; }
        }

        public float downloadProgress
        {
            get { return transfer == null ? 0f : transfer.Progress; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            byte[] data = formData == null ? null : formData.data;
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandler(), body = data != null && data.Length > 0 ? data : null };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            }
            transfer = new WebTransfer(url, method, body, timeout);
            if (downloadHandler != null)
            {
                downloadHandler.transfer = transfer;
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            if (transfer != null && !transfer.IsDone)
            {
                transfer.Cancel();
            }
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("s");
            }
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in fields)
                {
                    sb.Append(sb.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer transfer;

        public WWW(string url)
        {
            this.url = url;
            transfer = new WebTransfer(url, "GET", null, 0);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            byte[] data = form.data;
            transfer = new WebTransfer(url, "POST", data.Length > 0 ? data : null, 0);
        }

        public string url { get; }

        public override bool keepWaiting
        {
            get { return !transfer.IsDone; }
        }

        public bool isDone
        {
            get { return transfer.IsDone; }
        }

        public float progress
        {
            get { return transfer.Progress; }
        }

        // As Unity: null while loading; a network error's text, or "404 Not Found" for an HTTP error.
        public string error
        {
            get
            {
                if (!transfer.IsDone)
                {
                    return null;
                }
                if (transfer.networkError)
                {
                    return transfer.error;
                }
                return transfer.code >= 400 ? transfer.error.Substring("HTTP/1.1 ".Length) : null;
            }
        }

        // As Unity: a local file is waited for; an unfinished download or a failed one gives no bytes.
        public byte[] bytes
        {
            get
            {
                if (!transfer.IsDone && transfer.IsLocal)
                {
                    transfer.Wait();
                }
                return transfer.IsDone && transfer.data != null ? transfer.data : new byte[0];
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose()
        {
            if (!transfer.IsDone)
            {
                transfer.Cancel();
            }
        }
    }
}
