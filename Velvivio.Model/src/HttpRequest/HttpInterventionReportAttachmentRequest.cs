using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention report attachments.
    /// </summary>
    public class HttpInterventionReportAttachmentRequest : HttpRequestBase, IHttpInterventionReportAttachmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionReportAttachmentRequest"/> class.
        /// </summary>
        public HttpInterventionReportAttachmentRequest()
        {
            // Both filters start as Guid.Empty, the unset value for this request.
            AttachmentId = Guid.Empty;
            InterventionReportId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered attachment.
        /// </summary>
        [JsonProperty("attachment_id")]
        public Guid AttachmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention report.
        /// </summary>
        [JsonProperty("intervention_report_id")]
        public Guid InterventionReportId { get; set; }
    }
}
