using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle invoice attachments.
    /// </summary>
    public class HttpInvoiceAttachmentRequest : HttpRequestBase, IHttpInvoiceAttachmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInvoiceAttachmentRequest"/> class.
        /// </summary>
        public HttpInvoiceAttachmentRequest()
        {
            // Both filters start as Guid.Empty, the unset value for this request.
            AttachmentId = Guid.Empty;
            InvoiceId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered attachment.
        /// </summary>
        [JsonProperty("attachment_id")]
        public Guid AttachmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered invoice.
        /// </summary>
        [JsonProperty("invoice_id")]
        public Guid InvoiceId { get; set; }
    }
}
