// Stand-in for Unity's UnityWebRequest download and upload handlers (UnityEngine.Networking).
// DownloadHandler receives the response body on the main thread in chunks (ReceiveContentLength,
// ReceiveData, CompleteContent, as Unity calls them); DownloadHandlerBuffer keeps it in memory;
// DownloadHandlerScript hands it over through its preallocated buffer. UploadHandlerRaw holds the
// body to send. Not Unity's code.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler : IDisposable
    {
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return null; }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() { return 0f; }

        public virtual void Dispose() { }

        internal void OnContentLength(long contentLength) { ReceiveContentLength((int)Math.Min(contentLength, int.MaxValue)); }

        /// <summary>Hands over one chunk of the body; false stops the transfer.</summary>
        internal virtual bool OnData(byte[] chunk, int count) { return ReceiveData(chunk, count); }

        internal void OnComplete()
        {
            CompleteContent();
        }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream buffer = new MemoryStream();

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            buffer.Write(data, 0, dataLength);
            return true;
        }

        protected override byte[] GetData() { return buffer.ToArray(); }
    }

    public partial class DownloadHandlerScript : DownloadHandler
    {
        private readonly byte[] preallocatedBuffer;

        /// <summary>Each ReceiveData call gets at most this buffer's length of data, in this buffer.</summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer) { this.preallocatedBuffer = preallocatedBuffer; }

        internal override bool OnData(byte[] chunk, int count)
        {
            if (preallocatedBuffer == null || preallocatedBuffer.Length == 0) { return ReceiveData(chunk, count); }
            for (int offset = 0; offset < count; offset += preallocatedBuffer.Length)
            {
                int n = Math.Min(preallocatedBuffer.Length, count - offset);
                Buffer.BlockCopy(chunk, offset, preallocatedBuffer, 0, n);
                if (!ReceiveData(preallocatedBuffer, n)) { return false; }
            }
            return true;
        }
    }

    public partial class UploadHandler : IDisposable
    {
        public string contentType { get; set; }
        public byte[] data { get; protected set; }

        public virtual void Dispose() { }
    }

    public sealed partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
