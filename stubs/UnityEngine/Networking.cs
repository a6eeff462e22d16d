// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient, and
// file:// URLs read from disk. The transfer runs in the background; its headers, body chunks and end
// reach the request and its download handler on the main thread, when the frame loop ticks the
// request's UnityWebRequestAsyncOperation (while a transfer is pending, a tick waits up to one frame
// step of real time for news, as a player's frame would pass). Errors carry Unity's messages
// ("Cannot connect to destination host", "Request timeout", ...). Not Unity's code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
        private readonly AutoResetEvent posted = new AutoResetEvent(false);
        private CancellationTokenSource cancel;
        private volatile bool aborted;
        private UnityWebRequestAsyncOperation operation;
        private Dictionary<string, string> responseHeaders;
        private long contentLength = -1;
        private string httpStatusLine;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// This is stored but never read here, so a body always goes out whole as one
        /// ByteArrayContent with its length. In Unity, true sends the body with chunked transfer
        /// encoding.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return !isNetworkError && responseCode >= 400; } }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }
        public float uploadProgress { get; private set; }

        public float downloadProgress
        {
            get
            {
                if (isDone) { return 1f; }
                return contentLength > 0 ? (float)downloadedBytes / contentLength : 0f;
            }
        }

        /// <summary>A POST of the form-encoded text (no upload handler when it is empty), buffering the response.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData))) { contentType = "application/x-www-form-urlencoded" };
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) { throw new ArgumentException("Cannot set a request header with an empty name"); }
            if (value == null) { throw new ArgumentException("Cannot set a request header with a null value"); }
            // Any header name is accepted here, Host and Transfer-Encoding among them. Unity
            // throws an ArgumentException for a fixed set of system headers that a script may not
            // override.
            requestHeaders[name] = value;
        }

        /// <summary>The response headers, or null before a response arrived.</summary>
        public Dictionary<string, string> GetResponseHeaders()
        {
            return responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) { throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed"); }
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            if (timeout > 0) { cancel.CancelAfter(TimeSpan.FromSeconds(timeout)); }
            byte[] body = uploadHandler != null ? uploadHandler.data ?? new byte[0] : null;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                Task.Run(() => ReadFile(uri.LocalPath));
            }
            else
            {
                HttpRequestMessage message = null;
                try { message = BuildMessage(body); }
                catch (Exception) { Finish("Malformed URL"); return operation; }
                Task.Run(() => Transfer(message, body == null ? 0 : body.Length, cancel.Token));
            }
            return operation;
        }

        /// <summary>Stops the transfer; the request ends at once with the error "Request aborted".</summary>
        public void Abort()
        {
            if (operation == null || isDone) { return; }
            aborted = true;
            cancel.Cancel();
            Finish("Request aborted");
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) { downloadHandler?.Dispose(); }
            if (disposeUploadHandlerOnDispose) { uploadHandler?.Dispose(); }
        }

        private HttpRequestMessage BuildMessage(byte[] body)
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> header in requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) { continue; }
                if (message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        // ---- background side: only posts what happened, in order ----

        private async Task Transfer(HttpRequestMessage message, long bodyLength, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers)) { headers[h.Key] = string.Join(", ", h.Value); }
                    long code = (long)response.StatusCode;
                    string statusLine = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
                    long length = response.Content.Headers.ContentLength ?? -1;
                    Post(() => ReceiveResponse(code, statusLine, headers, length, bodyLength));
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                    {
                        await CopyBody(stream, token);
                    }
                }
                Post(() => Finish(null));
            }
            catch (Exception e)
            {
                string failure = ErrorMessage(e);
                Post(() => Finish(failure));
            }
        }

        private async Task ReadFile(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    long length = stream.Length;
                    Post(() => ReceiveResponse(200, null, null, length, 0));
                    await CopyBody(stream, cancel.Token);
                }
                Post(() => Finish(null));
            }
            catch (Exception e)
            {
                string message = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot connect to destination host" : ErrorMessage(e);
                Post(() => Finish(message));
            }
        }

        private async Task CopyBody(Stream stream, CancellationToken token)
        {
            byte[] buffer = new byte[0x10000];
            int count;
            while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                byte[] chunk = new byte[count];
                Buffer.BlockCopy(buffer, 0, chunk, 0, count);
                Post(() => ReceiveChunk(chunk));
            }
        }

        private string ErrorMessage(Exception e)
        {
            if (e is OperationCanceledException) { return aborted ? "Request aborted" : "Request timeout"; }
            HttpRequestException http = e as HttpRequestException;
            if (http != null)
            {
                switch (http.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                    case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                    case HttpRequestError.SecureConnectionError: return "SSL CA certificate error";
                    case HttpRequestError.ResponseEnded:
                    case HttpRequestError.InvalidResponse: return "Failed to receive data";
                }
            }
            if (e is IOException) { return "Failed to receive data"; }
            return "Unknown Error";
        }

        private void Post(Action action)
        {
            pending.Enqueue(action);
            posted.Set();
        }

        // ---- main thread side ----

        /// <summary>Runs what the transfer posted; while nothing is posted, waits up to one frame step.</summary>
        internal void Pump()
        {
            if (pending.IsEmpty && !isDone) { posted.WaitOne(TimeSpan.FromSeconds(EngineHost.FrameStep)); }
            Action action;
            while (!isDone && pending.TryDequeue(out action)) { action(); }
        }

        private void ReceiveResponse(long code, string statusLine, Dictionary<string, string> headers, long length, long bodyLength)
        {
            responseCode = code;
            httpStatusLine = statusLine;
            responseHeaders = headers;
            contentLength = length;
            uploadedBytes = (ulong)bodyLength;
            uploadProgress = 1f;
            if (length > 0) { downloadHandler?.OnContentLength(length); }
        }

        private void ReceiveChunk(byte[] chunk)
        {
            downloadedBytes += (ulong)chunk.Length;
            if (downloadHandler != null && !downloadHandler.OnData(chunk, chunk.Length))
            {
                aborted = true;
                cancel.Cancel();
                Finish("Unable to write data");
            }
        }

        private void Finish(string networkError)
        {
            if (isDone) { return; }
            if (networkError != null)
            {
                isNetworkError = true;
                error = networkError;
            }
            else
            {
                if (responseCode >= 400) { error = httpStatusLine; }
                downloadHandler?.OnComplete();
            }
            isDone = true;
            operation.Finish();
        }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest) : base(true) { this.webRequest = webRequest; }

        public UnityWebRequest webRequest { get; private set; }

        protected internal override void Tick()
        {
            webRequest.Pump();
            if (!isDone) { progress = webRequest.downloadProgress; }
        }

        internal void Finish() { Complete(); }
    }
}
