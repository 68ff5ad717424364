/*
 * Immutable holder for a request's type, URL and content strings; content is an empty string when
 * omitted.
 */
using System;

namespace Velvivio.Toolkit.Http {
    public class HttpClientInformation : IHttpClientInformation {
        public HttpClientInformation(string type, string url, string content = "") {
            Type = type;
            Url = url;
            Content = content;
        }

        public string Type { get; }
        public string Url { get; }
        public string Content { get; }
    }
}
