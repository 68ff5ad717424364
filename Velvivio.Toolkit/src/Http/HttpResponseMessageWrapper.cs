using System;
using System.Net;
using System.Net.Http;

namespace Velvivio.Toolkit.Http {
    /// <summary>
    /// Either wraps a response the server sent, or stands for a request that was never sent. The
    /// second form reports 400 Bad Request with an empty body, so the caller drops the request
    /// instead of sending it again.
    /// </summary>
    public class HttpResponseMessageWrapper : IHttpResponseMessage {
        private readonly HttpResponseMessage _response;
        private readonly IHttpClientInformation _information;

        public HttpResponseMessageWrapper(HttpResponseMessage response, IHttpClientInformation information) {
            _response = response;
            _information = information;
            Content = new HttpContentWrapper(response.Content);
        }

        /// <summary>
        /// For a request that is not sent: nothing goes over the network.
        /// </summary>
        public HttpResponseMessageWrapper(IHttpClientInformation information) {
            _information = information;
            Content = new HttpContentWrapper(null);
        }

        public bool IsSuccessStatusCode => _response?.IsSuccessStatusCode ?? false;

        public HttpStatusCode StatusCode => _response?.StatusCode ?? HttpStatusCode.BadRequest;

        public IHttpContent Content { get; }

        public string ReasonPhrase => _response != null
            ? _response.ReasonPhrase
            : $"Request type {_information.Type} is not sent";

        /// <summary>
        /// One line such as "POST command/api/v1/event {...} -> 409 Conflict"; the body is left out
        /// when there is none.
        /// </summary>
        public string ToReadableRequest() {
            var request = string.IsNullOrEmpty(_information.Content)
                ? $"{_information.Type} {_information.Url}"
                : $"{_information.Type} {_information.Url} {_information.Content}";

            return $"{request} -> {(int)StatusCode} {ReasonPhrase}";
        }

        public void Dispose() {
            _response?.Dispose();
        }
    }
}
