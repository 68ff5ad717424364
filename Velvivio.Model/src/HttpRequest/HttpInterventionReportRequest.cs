using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention reports.
    /// </summary>
    public class HttpInterventionReportRequest : HttpRequestBase, IHttpInterventionReportRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionReportRequest"/> class.
        /// </summary>
        public HttpInterventionReportRequest()
        {
            // Both filters start as Guid.Empty, the unset value.
            InterventionReportId = Guid.Empty;
            InterventionId = Guid.Empty;
            // Cached results are allowed unless the caller turns this off.
            AllowCachedRequests = true;
        }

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

        /// <summary>
        ///     Get or set the value indicating if the handler can return the cached request;
        /// </summary>
        [JsonProperty("allow_cached_requests")]
        public bool AllowCachedRequests { get; set; }
    }
}
