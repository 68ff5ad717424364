using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention report items.
    /// </summary>
    public class HttpInterventionReportItemRequest : HttpRequestBase, IHttpInterventionReportItemRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionReportItemRequest"/> class.
        /// </summary>
        public HttpInterventionReportItemRequest()
        {
            // All three identifiers start as Guid.Empty; each one is optional and independent of
            // the others.
            InterventionReportItemId = Guid.Empty;
            InterventionReportId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the intervention report item.
        /// </summary>
        [JsonProperty("intervention_report_item_id")]
        public Guid InterventionReportItemId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention report.
        /// </summary>
        [JsonProperty("intervention_report_id")]
        public Guid InterventionReportId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }
    }
}
