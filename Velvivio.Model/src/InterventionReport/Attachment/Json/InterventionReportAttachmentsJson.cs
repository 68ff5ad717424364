using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvivio.Model.InterventionReport.Attachment.Json
{
    /// <summary>
    /// Intervention report attachments json DTO.
    /// </summary>
    public class InterventionReportAttachmentsJson
    {
        /// <summary>
        ///     Get or set the last updated date time of the attachments.
        /// </summary>
        [JsonProperty("latest_updated_date")]
        public string LatestUpdatedDate { get; set; }

        /// <summary>
        ///     Get or set the attachments.
        /// </summary>
        [JsonProperty("attachments")]
        public IList<InterventionReportAttachmentJson> Attachments { get; set; }
    }
}
