using System;

namespace Velvivio.Toolkit.Http.Factory {
    /// <summary>
    /// Each call gives a new client of its own, which the caller disposes.
    /// </summary>
    public class HttpClientFactory : IHttpClientFactory {
        public IHttpClient Create(Uri baseAddress) {
            return new HttpClientWrapper(baseAddress);
        }
    }
}
