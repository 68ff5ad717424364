using Velvivio.Model.HttpRequest.Base;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.HttpRequest
{
    /// <summary>
    /// Define an HTTP request used to handle intervention attachments.
    /// </summary>
    public class HttpInterventionAttachmentRequest : HttpRequestBase, IHttpInterventionAttachmentRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HttpInterventionAttachmentRequest"/> class.
        /// </summary>
        public HttpInterventionAttachmentRequest()
        {
            // Both filters start as Guid.Empty, the unset value for this request.
            AttachmentId = Guid.Empty;
            InterventionId = Guid.Empty;
        }

        /// <summary>
        ///     Get or set the unique identifier of the filtered attachment.
        /// </summary>
        [JsonProperty("attachment_id")]
        public Guid AttachmentId { get; set; }

        /// <summary>
        ///     Get or set the unique identifier of the filtered intervention.
        /// </summary>
        [JsonProperty("intervention_id")]
        public Guid InterventionId { get; set; }
    }
}
