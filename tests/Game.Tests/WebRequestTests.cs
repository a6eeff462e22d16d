/*
 * Tests the HTTP transport as the player would start it, against a LoopbackServer. The constructor
 * runs the assembly's runtime-initialize methods, after which WebRequest.Create returns a
 * WebRequestUnity that advances only as EngineHost runs frames. Run sends a request, checks that
 * it is not done straight away, then pumps up to 600 frames until IsDone. The tests cover a GET in
 * both IsAsync modes, a POST body, a refused connection and a 404.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using BradaRix;
using BradaRix.Unity;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The BradaRix HTTP transport as the player starts it: the runtime-initialize methods register the
    /// http factories and create the updater, whose Update pumps each request through the frame loop.
    /// </summary>
    public class WebRequestTests : EngineTest
    {
        /// <summary>
        /// A new server for each test; Dispose stops it before the engine teardown.
        /// </summary>
        private readonly LoopbackServer server = new LoopbackServer();

        public WebRequestTests()
        {
            // Runs for each test so that the factory registrations exist before a test calls
            // WebRequest.Create.
            EngineHost.RunRuntimeInitializeMethods(typeof(WebRequestUnity).Assembly);
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        private static void Run(IWebRequest request)
        {
            request.Send();
            // Send must not complete synchronously; completion comes only from running frames.
            Assert.False(request.IsDone);
            Assert.True(EngineHost.RunUntil(() => request.IsDone, 600));
        }

        /// <summary>
        /// The cast expects a MemoryStream. ToArray returns the whole buffer whatever the stream's
        /// position.
        /// </summary>
        private static string Text(Stream stream) { return Encoding.UTF8.GetString(((MemoryStream)stream).ToArray()); }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GetEndsWithStatusHeadersAndBody(bool streamed)
        {
            const string json = "{\"message\":\"hello\"}";
            server.Map("GET", "notice/message", r => Reply.Json(json));
            IWebRequest request = WebRequest.Create("GET", server.BaseUrl + "notice/message?msg=2501");
            Assert.IsType<WebRequestUnity>(request);
            // Both modes must give the same results.
            request.IsAsync = streamed;
            string bodyWhenDone = null;
            // Reads the body inside Completed, which checks that the body is already complete when
            // the event fires.
            request.Completed += r => bodyWhenDone = Text(r.ResponseStream);

            Run(request);

            Assert.Equal(json, bodyWhenDone);
            Assert.Equal(200, request.StatusCode);
            Assert.False(request.IsError);
            Assert.Null(request.Exception);
            Assert.Equal("application/json", request.GetResponseHeader("content-type"));
            // The body is 19 ASCII characters, so its UTF-8 byte count equals json.Length.
            Assert.Equal(json.Length, request.BytesToDownload);
            Assert.Equal(json.Length, request.DownloadedBytes);
            Assert.True(request.HasFinishedDownloading);
            ReceivedRequest received = server.Requests.Single();
            Assert.Equal("msg=2501", received.Query);
            // The user agent's parentheses go out as complete character references.
            Assert.Equal(WebRequest.DefaultUserAgent.Replace("(", "&#40;").Replace(")", "&#41;"), received.Headers["User-Agent"]);
        }

        [Fact]
        public void PostSendsTheWholeRequestStreamWithItsContentType()
        {
            const string json = "{\"msg\":2001,\"log\":\"started\"}";
            server.Map("POST", "log/write", r => Reply.Json("{\"errCode\":0}"));
            // Written and not rewound: the body is still read from the start.
            MemoryStream body = new MemoryStream();
            body.Write(Encoding.UTF8.GetBytes(json));
            // The empty MemoryStream receives the reply that Text reads below.
            IWebRequest request = WebRequest.Create("POST", server.BaseUrl + "log/write", body, new MemoryStream());
            request.SetRequestHeader("Content-Type", "application/json; charset=utf-8");

            Run(request);

            ReceivedRequest received = server.Requests.Single();
            Assert.Equal("POST", received.Method);
            Assert.Equal(json, received.BodyText);
            Assert.Equal("application/json; charset=utf-8", received.ContentType);
            // Counts the whole body, which is 28 bytes here.
            Assert.Equal(json.Length, request.BytesToUpload);
            Assert.True(request.HasFinishedUploading);
            Assert.Equal(200, request.StatusCode);
            Assert.Equal("{\"errCode\":0}", Text(request.ResponseStream));
        }

        [Fact]
        public void RefusedConnectionAndNotFoundEndAsErrors()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener leaves that port with
            // nothing listening on it, so the connect below is refused.
            TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int closedPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            IWebRequest refused = WebRequest.Create("GET", "http://127.0.0.1:" + closedPort + "/notice/message");
            Run(refused);
            Assert.True(refused.IsError);
            // A failed connection has no HTTP status, so StatusCode is 0 and the cause is in
            // Exception.
            Assert.Equal(0, refused.StatusCode);
            Assert.Equal(WebExceptionStatus.ConnectFailure, refused.Exception.Status);

            IWebRequest missing = WebRequest.Create("GET", server.BaseUrl + "no/such/path");
            Run(missing);
            Assert.True(missing.IsError);
            // A 404 is a reply rather than an exception: StatusCode holds it, Exception stays
            // null, and the server's body "{}" can still be read.
            Assert.Equal(404, missing.StatusCode);
            Assert.Null(missing.Exception);
            Assert.Equal("{}", Text(missing.ResponseStream));
        }
    }
}
