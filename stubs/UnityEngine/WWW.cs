// Stand-in for Unity's WWW, as far as the game's scripts use it: LoadFromCacheOrDownload fetches an
// asset bundle file (see AssetBundle.cs for the stand-in bundle format). A file:// URL is read from
// disk, 16 KB a frame so progress moves; an http(s) URL is fetched through HttpClient in the
// background, a frame waiting up to one frame step for it. The frame loop steps it (through a
// tracked AsyncOperation); once done, error is set if the file could not be read, the server
// answered an error status, or the data is no bundle. Nothing is cached, so the version and CRC
// are not checked. Not Unity's code.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private const int FileChunkSize = 16 * 1024;
        private static readonly HttpClient httpClient = new HttpClient();

        private readonly Transfer transfer;
        private AssetBundle bundle;

        private WWW(string url)
        {
            this.url = url;
            transfer = new Transfer(this);
        }

        /// <summary>Loads an asset bundle from a file:// or http(s) URL.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) { return new WWW(url); }

        public string url { get; }
        public string error { get; private set; }
        public bool isDone { get { return transfer.isDone; } }
        public float progress { get { return transfer.progress; } }
        public AssetBundle assetBundle { get { return bundle; } }
        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { transfer.Stop(); }

        private void Finish(byte[] received, string failure)
        {
            error = failure;
            if (failure == null)
            {
                bundle = AssetBundle.FromBytes(received, url);
                if (bundle == null) { error = "Failed to decompress data for the AssetBundle '" + url + "'."; }
            }
        }

        private sealed class Transfer : AsyncOperation
        {
            private readonly WWW owner;
            private readonly CancellationTokenSource cancel = new CancellationTokenSource();
            private readonly bool isFile;
            private FileStream file;
            private MemoryStream fileData;
            private Task<byte[]> download;
            private long received;
            private long total;
            private string failure;

            public Transfer(WWW owner) : base(true)
            {
                this.owner = owner;
                isFile = owner.url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
                if (!isFile) { download = Task.Run(() => Download(owner.url, cancel.Token)); }
            }

            protected internal override void Tick()
            {
                if (isFile) { ReadFileChunk(); return; }
                ((IAsyncResult)download).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(EngineHost.FrameStep));
                long length = Interlocked.Read(ref total);
                if (length > 0) { progress = Math.Min(1f, (float)Interlocked.Read(ref received) / length); }
                if (!download.IsCompleted) { return; }
                if (download.IsFaulted) { End(null, failure ?? download.Exception.GetBaseException().Message); }
                else { End(download.Result, failure); }
            }

            private void ReadFileChunk()
            {
                string path = owner.url.Substring("file://".Length);
                try
                {
                    if (file == null)
                    {
                        file = File.OpenRead(path);
                        fileData = new MemoryStream();
                    }
                    byte[] buffer = new byte[FileChunkSize];
                    int n = file.Read(buffer, 0, buffer.Length);
                    fileData.Write(buffer, 0, n);
                    if (file.Length > 0) { progress = Math.Min(1f, (float)fileData.Length / file.Length); }
                    if (n == 0 || fileData.Length >= file.Length)
                    {
                        file.Dispose();
                        End(fileData.ToArray(), null);
                    }
                }
                catch (IOException) { End(null, "Couldn't open file " + path); }
                catch (UnauthorizedAccessException) { End(null, "Couldn't open file " + path); }
            }

            private async Task<byte[]> Download(string url, CancellationToken token)
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return null;
                    }
                    Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? 0);
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                    using (MemoryStream result = new MemoryStream())
                    {
                        byte[] buffer = new byte[FileChunkSize];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            result.Write(buffer, 0, n);
                            Interlocked.Add(ref received, n);
                        }
                        return result.ToArray();
                    }
                }
            }

            private void End(byte[] result, string error)
            {
                owner.Finish(result, error);
                Complete();
            }

            public void Stop()
            {
                cancel.Cancel();
                file?.Dispose();
                Complete();
            }
        }
    }
}
