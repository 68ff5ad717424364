using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle invoices of interventions.
    /// </summary>
    public class HttpInvoiceForInterventionRequest : HttpRequestBase, IHttpInvoiceForInterventionRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInvoiceForInterventionRequest"/> class.
        /// </summary>
        public HttpInvoiceForInterventionRequest()
        {
            // AllowCachedRequests is not set here, so it keeps the bool default false. This is
            // unlike the invoice and report requests, where it defaults to true.
            InvoiceId = Guid.Empty;
            InterventionId = Guid.Empty;
        }


        /// <summary>
        ///     Get or set the unique identifier of the filtered invoice.
        /// </summary>
        [JsonProperty("invoice_id")]
        public Guid InvoiceId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }

        /// <summary>
        ///     Get or set the value indicating if the handler can return the cached request.
        /// </summary>
        [JsonProperty("allow_cached_requests")]
        public bool AllowCachedRequests { get; set; }
    }
}
