// Base of the server stand-ins: an HTTP listener bound to 127.0.0.1 only, at the port of a setting
// (0 picks a free one), answering each mapped method and path with the handler's reply and keeping
// every request it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    /// <summary>A request as the stand-in received it.</summary>
    public sealed class ReceivedRequest
    {
        public string Method;
        public string Path;
        public string Query;
        public string ContentType;
        public byte[] Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string BodyText { get { return Encoding.UTF8.GetString(Body ?? new byte[0]); } }
    }

    /// <summary>A reply: status, content type and body.</summary>
    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static Reply Json(string json, int status = 200) { return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(json) }; }
        public static Reply Bytes(byte[] body, string contentType = "application/octet-stream") { return new Reply { Body = body, ContentType = contentType }; }
    }

    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<ReceivedRequest, Reply>> routes = new Dictionary<string, Func<ReceivedRequest, Reply>>(StringComparer.OrdinalIgnoreCase);
        private readonly Thread thread;

        /// <summary>Every request received, in order.</summary>
        public readonly List<ReceivedRequest> Requests = new List<ReceivedRequest>();

        public int Port { get; private set; }

        /// <summary>The server's root URL, ending in a slash.</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Starts listening on 127.0.0.1 at the port (0: a free port).</summary>
        public LoopbackServer(int port = 0)
        {
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "LoopbackServer:" + Port };
            thread.Start();
        }

        /// <summary>The port in the environment variable, or 0 (a free port) when it is not set.</summary>
        public static int PortFromSetting(string variable)
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable(variable), out port) ? port : 0;
        }

        /// <summary>Answers METHOD PATH (path without the query, from the root, e.g. "log/write") with the handler.</summary>
        public void Map(string method, string path, Func<ReceivedRequest, Reply> handler) { routes[method + " /" + path.TrimStart('/')] = handler; }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.Error.WriteLine("Stand-in server error: " + e.Message); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            ReceivedRequest received = new ReceivedRequest
            {
                Method = request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Query = request.Url.Query.TrimStart('?'),
                ContentType = request.ContentType,
                Body = body.ToArray()
            };
            foreach (string key in request.Headers.AllKeys) { received.Headers[key] = request.Headers[key]; }
            lock (Requests) { Requests.Add(received); }

            Func<ReceivedRequest, Reply> handler;
            Reply reply = routes.TryGetValue(received.Method + " " + received.Path, out handler) ? handler(received) : Reply.Json("{}", 404);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = reply.Body.Length;
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
