using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention report transfer.
    /// </summary>
    public class HttpInterventionReportTransferRequest : HttpRequestBase, IHttpInterventionReportTransferRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionReportTransferRequest"/> class.
        /// </summary>
        public HttpInterventionReportTransferRequest()
        {
            // All three identifiers start as Guid.Empty, the unset value for this request.
            InterventionReportId = Guid.Empty;
            InvoiceId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention report.
        /// </summary>
        [JsonProperty("intervention_report_id")]
        public Guid InterventionReportId { get; set; }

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
    }
}
