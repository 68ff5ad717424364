using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle invoices.
    /// </summary>
    public class HttpInvoiceRequest : HttpRequestBase, IHttpInvoiceRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInvoiceRequest"/> class.
        /// </summary>
        public HttpInvoiceRequest()
        {
            // Guid.Empty marks the invoice filter as unset.
            InvoiceId = Guid.Empty;
            // Cached results are allowed unless the caller turns this off.
            AllowCachedRequests = true;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered invoice.
        /// </summary>
        [JsonProperty("invoice_id")]
        public Guid InvoiceId { get; set; }

        /// <summary>
        ///     Get or set the value indicating if the handler can return the cached request.
        /// </summary>
        [JsonProperty("allow_cached_requests")]
        public bool AllowCachedRequests { get; set; }
    }
}
