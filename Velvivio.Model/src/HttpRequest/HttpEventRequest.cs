using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle events.
    /// </summary>
    public class HttpEventRequest : HttpRequestBase, IHttpEventRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpEventRequest"/> class.
        /// </summary>
        public HttpEventRequest()
        {
            // Guid.Empty marks the event filter as unset.
            EventId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered event.
        /// </summary>
        [JsonProperty("event_id")]
        public Guid EventId { get; set; }
    }
}
