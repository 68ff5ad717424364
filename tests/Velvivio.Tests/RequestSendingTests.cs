/*
 * Sends one command of each request type through the app's HTTP client to a loopback listener that
 * accepts a single request. The test then checks the verb, gzip encoding, bearer header and body
 * that the listener recorded. A type with no verb sends nothing, so nothing is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.HttpRequest.Extensions;
using Velvivio.Toolkit.Http.Factory;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Each queued command type goes out with its verb through the app's own HTTP client; the
    /// types the switch doesn't know are never sent.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class RequestSendingTests
    {
        /// <summary>
        /// Create shares POST and Update shares PUT. Upload goes as POST with a gzip body, marked
        /// by the " gzip" suffix that Record adds. Unknown expects Received to stay null.
        /// </summary>
        [Theory]
        [InlineData(RequestTypeEnum.Post, "POST")]
        [InlineData(RequestTypeEnum.Create, "POST")]
        [InlineData(RequestTypeEnum.Put, "PUT")]
        [InlineData(RequestTypeEnum.Update, "PUT")]
        [InlineData(RequestTypeEnum.Patch, "PATCH")]
        [InlineData(RequestTypeEnum.Delete, "DELETE")]
        [InlineData(RequestTypeEnum.Upload, "POST gzip")]
        [InlineData(RequestTypeEnum.Unknown, null)]
        public async Task EachTypeIsSentWithItsVerb(RequestTypeEnum type, string expected)
        {
            TestApp.Start();
            using var server = new RecordingServer();
            var request = HttpRequestFactory.CreateCustomer(type, server.BaseAddress, "command/v1/client/company", "{\"name\":\"Dupont\"}", Guid.NewGuid(), false);

            // The token passed here is expected back as "Bearer secret" in the Authorization
            // header.
            var response = await request.Execute(new HttpClientFactory(), "secret");

            // Record sets every field before it closes the response, so once Execute has returned
            // they are filled in for any type that sent a request.
            Assert.Equal(expected, server.Received);
            if (expected != null)
            {
                Assert.Equal("Bearer secret", server.Authorization);
                Assert.Equal("{\"name\":\"Dupont\"}", server.Body);
                Assert.True(response.IsSuccessStatusCode);
            }
        }

        /// <summary>
        /// A one-request loopback server that records what it was sent.
        /// </summary>
        private sealed class RecordingServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public RecordingServer()
            {
                // The port is found free and released, then bound again by the listener.
                var port = TestApp.FreePort();
                BaseAddress = new Uri($"http://127.0.0.1:{port}/");
                _listener.Prefixes.Add(BaseAddress.ToString());
                _listener.Start();
                // Only the first incoming request is recorded and answered, because no second
                // context is ever requested.
                _listener.GetContextAsync().ContinueWith(t => Record(t.Result));
            }

            public Uri BaseAddress { get; }
            public string Received { get; private set; }
            public string Authorization { get; private set; }
            public string Body { get; private set; }

            private void Record(HttpListenerContext context)
            {
                // Decompressing only when the header says gzip lets the same reader check the body
                // of both plain and Upload requests.
                var gzip = context.Request.Headers["Content-Encoding"] == "gzip";
                Stream body = gzip ? new GZipStream(context.Request.InputStream, CompressionMode.Decompress) : context.Request.InputStream;
                Body = new StreamReader(body, Encoding.UTF8).ReadToEnd();
                Authorization = context.Request.Headers["Authorization"];
                Received = context.Request.HttpMethod + (gzip ? " gzip" : "");
                var reply = Encoding.UTF8.GetBytes("{\"status\":200,\"isSuccess\":true,\"data\":{}}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }

            public void Dispose() => _listener.Close();
        }
    }
}
