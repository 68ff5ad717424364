using Velvivio.Model.InterventionReport.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Attachment.Json
{
    /// <summary>
    /// Intervention report attachment json DTO.
    /// </summary>
    public class InterventionReportAttachmentJson
    {
        /// <summary>
        ///     Get or set database unique identifier of the attachment.
        /// </summary>
        [JsonProperty("attachment_id")]
        public string Id { get; set; }

        /// <summary>
        ///     Get or set the database unique identifier of the parent intervention report.
        /// </summary>
        [JsonProperty("intervention_report_id")]
        public string InterventionReportId { get; set; }

        /// <summary>
        ///     Get or set the user friendly name of the attachment.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     Get or set the file extension (such as .pdf) of the attachment.
        /// </summary>
        [JsonProperty("file_extension")]
        public string FileExtension { get; set; }

        /// <summary>
        ///     Get or set the display type of the attachment.
        /// </summary>
        [JsonProperty("display_type")]
        public string DisplayType { get; set; }

        /// <summary>
        ///     Get or set the value indicating if the attachment should be added in the appendix.
        /// </summary>
        [JsonProperty("is_added_in_appendix")]
        public bool IsAddedInAppendix { get; set; }

        /// <summary>
        ///     Get the attachment after json deserialization.
        /// </summary>
        /// <returns>Return the intervention report attachment information based on json data.</returns>
        public InterventionReportAttachmentRaw ToRaw()
        {
            // The fields are copied as received, with no parsing or validation. An id or display
            // type the server sent in an unexpected form passes straight into the raw model.
            return new InterventionReportAttachmentRaw
            {
                Id = Id,
                InterventionReportId = InterventionReportId,
                Name = Name,
                FileExtension = FileExtension,
                DisplayType = DisplayType,
                IsAddedInAppendix = IsAddedInAppendix
            };
        }
    }
}
