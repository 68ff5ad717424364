using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.Toolkit.Logging;

namespace Velvivio.Toolkit.Http {
    /// <summary>
    /// IHttpClient on System.Net.Http, bound to one base address. JSON bodies go out as
    /// application/json in UTF-8. Each call is retried by HttpClientRetry on communication errors,
    /// and each attempt gets the whole Timeout.
    /// </summary>
    public class HttpClientWrapper : IHttpClient {
        private const string JsonMediaType = "application/json";

        private readonly HttpClient _httpClient;
        private TimeSpan _timeout = TimeSpan.FromSeconds(100);

        public HttpClientWrapper(Uri baseAddress) {
            // The timeout is applied per request below, so it can still change after a first call.
            _httpClient = new HttpClient { BaseAddress = baseAddress, Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        public TimeSpan Timeout {
            set => _timeout = value;
        }

        public Task<IHttpResponseMessage> PostAsync(string requestUri, string httpContent) {
            return SendAsync(HttpMethod.Post, requestUri, httpContent, () => CreateJsonContent(httpContent));
        }

        /// <summary>
        /// The JSON body is gzip-compressed and sent with Content-Encoding: gzip.
        /// </summary>
        public Task<IHttpResponseMessage> PostCompressedAsync(string requestUri, string httpContent) {
            return SendAsync(HttpMethod.Post, requestUri, httpContent, () => CreateCompressedJsonContent(httpContent));
        }

        public Task<IHttpResponseMessage> PatchAsync(string requestUri, string httpContent) {
            return SendAsync(HttpMethod.Patch, requestUri, httpContent, () => CreateJsonContent(httpContent));
        }

        public Task<IHttpResponseMessage> PutAsync(string requestUri, string httpContent) {
            return SendAsync(HttpMethod.Put, requestUri, httpContent, () => CreateJsonContent(httpContent));
        }

        /// <summary>
        /// An empty body is not sent, so a plain DELETE goes out without content.
        /// </summary>
        public Task<IHttpResponseMessage> DeleteAsync(string requestUri, string httpContent) {
            return SendAsync(HttpMethod.Delete, requestUri, httpContent,
                () => string.IsNullOrEmpty(httpContent) ? null : CreateJsonContent(httpContent));
        }

        public Task<IHttpResponseMessage> GetAsync(string requestUri) {
            return SendAsync(HttpMethod.Get, requestUri, string.Empty, () => null);
        }

        /// <summary>
        /// The whole body is read into memory within the timeout. A status other than 2xx throws
        /// HttpRequestException.
        /// </summary>
        public Task<Stream> GetStreamAsync(string requestUri) {
            return HttpClientRetry.TrySendAsync(async () => {
                using (var cancellation = new CancellationTokenSource(_timeout))
                using (var response = await _httpClient.GetAsync(requestUri, cancellation.Token).ConfigureAwait(false)) {
                    Logger.Info($"GET {requestUri} -> {(int)response.StatusCode} {response.ReasonPhrase}");
                    response.EnsureSuccessStatusCode();

                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return (Stream)new MemoryStream(bytes);
                }
            });
        }

        /// <summary>
        /// An empty parameter sends the scheme alone.
        /// </summary>
        public void SetAuthorization(string scheme, string parameter) {
            _httpClient.DefaultRequestHeaders.Authorization = string.IsNullOrEmpty(parameter)
                ? new AuthenticationHeaderValue(scheme)
                : new AuthenticationHeaderValue(scheme, parameter);
        }

        public void SetOrigin(string origin) {
            _httpClient.DefaultRequestHeaders.Remove("Origin");
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Origin", origin);
        }

        public void AddAccept(string mediaType) {
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));
        }

        public void Dispose() {
            _httpClient.Dispose();
        }

        /// <summary>
        /// A new request and body are built for every attempt, since a sent request cannot be sent
        /// again.
        /// </summary>
        private Task<IHttpResponseMessage> SendAsync(HttpMethod method, string requestUri, string body, Func<HttpContent> createContent) {
            var information = new HttpClientInformation(method.Method, requestUri, body ?? string.Empty);

            return HttpClientRetry.TrySendAsync(async () => {
                using (var request = new HttpRequestMessage(method, requestUri) { Content = createContent() })
                using (var cancellation = new CancellationTokenSource(_timeout)) {
                    try {
                        var response = await _httpClient.SendAsync(request, cancellation.Token).ConfigureAwait(false);
                        // The body is buffered before the token is released, so it can be read
                        // after this call returns.
                        await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);

                        // Bodies are left out of the log: a login body holds the password.
                        Logger.Info($"{method.Method} {requestUri} -> {(int)response.StatusCode} {response.ReasonPhrase}");
                        return (IHttpResponseMessage)new HttpResponseMessageWrapper(response, information);
                    } catch (Exception exception) {
                        Logger.Error($"{method.Method} {requestUri} failed", exception);
                        throw;
                    }
                }
            });
        }

        private static HttpContent CreateJsonContent(string body) {
            return new StringContent(body ?? string.Empty, Encoding.UTF8, JsonMediaType);
        }

        private static HttpContent CreateCompressedJsonContent(string body) {
            using (var compressed = new MemoryStream()) {
                using (var gzip = new GZipStream(compressed, CompressionLevel.Optimal, true)) {
                    var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    gzip.Write(bytes, 0, bytes.Length);
                }

                var content = new ByteArrayContent(compressed.ToArray());
                content.Headers.ContentType = new MediaTypeHeaderValue(JsonMediaType) { CharSet = "utf-8" };
                content.Headers.ContentEncoding.Add("gzip");
                return content;
            }
        }
    }
}
