using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest.Base
{
    /// <summary>
    /// Define base class of HTTP requests.
    /// </summary>
    public abstract class HttpRequestBase : IHttpRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpRequestBase"/> class.
        /// </summary>
        protected HttpRequestBase()
        {
            // The defaults give an Unknown type, so a request that is never configured falls into
            // the default case of Execute and is not sent.
            CreationTicks = 0;
            Type = RequestTypeEnum.Unknown;
            // BaseAddress starts as null and must be set before ToReadableRequest is called, which
            // reads its OriginalString.
            BaseAddress = null;
            RequestUrl = string.Empty;
            // Content starts as an empty string rather than null.
            Content = string.Empty;
            CheckIfBodyEmpty = true;
        }

        /// <summary>
        ///     Get or set a value indicating if the authentication request should be updated with last creation ticks intead
        ///     of refreshing the access token.
        /// </summary>
        [JsonProperty("creation_ticks")]
        public long CreationTicks { get; set; }

        /// <summary>
        ///     Get or set the request type.
        /// </summary>
        [JsonProperty("type")]
        public RequestTypeEnum Type { get; set; }

        /// <summary>
        ///     Get or set base address indicating the base URL of the request.
        /// </summary>
        [JsonProperty("base_address")]
        public Uri BaseAddress { get; set; }

        /// <summary>
        ///     Get or set the URL, relative to the base address, in which to send the request.
        /// </summary>
        [JsonProperty("request_uri")]
        public string RequestUrl { get; set; }

        /// <summary>
        ///     Get or set the raw content of the request.
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        ///     Get or set a value indicating if the file request body should be checked if it is empty.
        /// </summary>
        [JsonProperty("check_if_body_empty")]
        public bool CheckIfBodyEmpty { get; set; }

        /// <summary>
        /// Get a readable string of the request.
        /// </summary>
        /// <returns>The readable string.</returns>
        public string ToReadableRequest()
        {
            // Compressed posts (PostCompressed, Upload) and deletes leave out the content, which keeps a large file body
            // out of the readable text. Every other type includes it. A null BaseAddress throws a
            // NullReferenceException here.
            return Type switch
            {
                RequestTypeEnum.PostCompressed or RequestTypeEnum.Upload or RequestTypeEnum.Delete => 
                    $"The HTTP request {BaseAddress.OriginalString}{RequestUrl} of type {Type}",
                _ => $"The HTTP request {BaseAddress.OriginalString}{RequestUrl} of type {Type} with content {Content}"
            };
        }
    }
}
