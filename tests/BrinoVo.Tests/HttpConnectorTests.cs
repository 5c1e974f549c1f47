/*
 * Runs HttpConnector's requests against a local HttpListener on a free loopback port. A background
 * loop records the method, path and body of each request it receives. It answers 404 with an error
 * body for paths ending in /missing, and 200 echoing the method otherwise. Execute blocks the test
 * until postExecute's callback delivers the response.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Xunit;

namespace BrinoVo.Tests
{
    // Every REST job goes through HttpConnector with an HttpRequest and gets an HttpResponse.
    public class HttpConnectorTests : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();
        private readonly int mPort = FreePort();
        /// <summary>
        /// These are set on the listener thread before the response is closed, so they hold the
        /// request's values by the time the callback fires.
        /// </summary>
        private string mSeenMethod, mSeenPath, mSeenBody;

        public HttpConnectorTests()
        {
            mListener.Prefixes.Add($"http://127.0.0.1:{mPort}/");
            mListener.Start();
            Task.Run(() =>
            {
                while (mListener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Once Dispose closes the listener, GetContext throws and the loop ends.
                    try { ctx = mListener.GetContext(); } catch { return; }
                    mSeenMethod = ctx.Request.HttpMethod;
                    mSeenPath = ctx.Request.Url.AbsolutePath;
                    mSeenBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    bool missing = mSeenPath.EndsWith("/missing");
                    ctx.Response.StatusCode = missing ? 404 : 200;
                    byte[] answer = Encoding.UTF8.GetBytes(missing ? "{\"errorCode\":404}" : "{\"echo\":\"" + mSeenMethod + "\"}");
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            mListener.Close();
        }

        /// <summary>
        /// Port 0 makes the system choose a free port. That port is read back and released for the
        /// HttpListener to claim.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static HttpResponse Execute(HttpRequest request)
        {
            HttpResponse result = null;
            var done = new ManualResetEventSlim();
            // postExecute is asynchronous: the handler stores the response and releases the wait.
            // If it is never called, the 20 s timeout fails the test with the message below.
            HttpConnector.postExecute(request, response => { result = response; done.Set(); });
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "the response handler was not called");
            return result;
        }

        [Fact]
        public void GetAndPostReachTheServerAndTheHandlerGetsStatusAndData()
        {
            // The query string is not part of AbsolutePath, so the server sees only the path.
            HttpResponse get = Execute(new HttpGet(new Uri($"http://127.0.0.1:{mPort}/api/rest/v3/en/config?deviceSN=1")));
            Assert.Equal("GET", mSeenMethod);
            Assert.Equal("/api/rest/v3/en/config", mSeenPath);
            Assert.Equal(200, get.Code);
            Assert.True(get.isSuccess());
            Assert.Equal("{\"echo\":\"GET\"}", Encoding.UTF8.GetString(get.Data));

            var post = new HttpPost(new Uri($"http://127.0.0.1:{mPort}/api/rest/v3/en/login"));
            post.setData("{\"account\":\"alice\"}");
            HttpResponse answer = Execute(post);
            Assert.Equal("POST", mSeenMethod);
            Assert.Equal("{\"account\":\"alice\"}", mSeenBody);
            Assert.Equal(200, answer.Code);
            Assert.Equal("{\"echo\":\"POST\"}", Encoding.UTF8.GetString(answer.Data));
        }

        [Fact]
        public void ErrorStatusReachesTheHandler()
        {
            // A 404 still reaches the handler with its status and body; isSuccess is false.
            HttpResponse notFound = Execute(new HttpGet(new Uri($"http://127.0.0.1:{mPort}/api/missing")));
            Assert.Equal(404, notFound.Code);
            Assert.False(notFound.isSuccess());
            Assert.Equal("{\"errorCode\":404}", Encoding.UTF8.GetString(notFound.Data));
        }
    }
}
