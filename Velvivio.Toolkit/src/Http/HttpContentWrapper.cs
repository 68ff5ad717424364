using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velvivio.Toolkit.Http {
    /// <summary>
    /// Reads the body of a response. A missing body reads as an empty string, and as null once
    /// deserialized.
    /// </summary>
    public class HttpContentWrapper : IHttpContent {
        private readonly HttpContent _content;

        public HttpContentWrapper(HttpContent content) {
            _content = content;
        }

        /// <summary>
        /// Null when the server sent no Content-Type header.
        /// </summary>
        public MediaTypeHeaderValue ContentType => _content?.Headers.ContentType;

        public async Task<T> ReadAs<T>() where T : class {
            var body = await ReadAsString().ConfigureAwait(false);

            return string.IsNullOrEmpty(body) ? null : JsonConvert.DeserializeObject<T>(body);
        }

        public async Task<string> ReadAsString() {
            if (_content == null) {
                return string.Empty;
            }

            return await _content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
