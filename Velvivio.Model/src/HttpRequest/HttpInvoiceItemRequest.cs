using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle invoice items.
    /// </summary>
    public class HttpInvoiceItemRequest : HttpRequestBase, IHttpInvoiceItemRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInvoiceItemRequest"/> class.
        /// </summary>
        public HttpInvoiceItemRequest()
        {
            // Both identifiers start as Guid.Empty, the unset value for this request.
            InvoiceItemId = Guid.Empty;
            InvoiceId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the ivoice item.
        /// </summary>
        [JsonProperty("invoice_item_id")]
        public Guid InvoiceItemId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered invoice.
        /// </summary>
        [JsonProperty("invoice_id")]
        public Guid InvoiceId { get; set; }
    }
}
