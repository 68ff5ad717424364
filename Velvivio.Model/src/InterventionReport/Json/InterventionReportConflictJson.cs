/*
 * Describes the server's copy of a report in a conflict response: the report fields plus its
 * attachments and items. InterventionReportAttachmentConflict reads each attachment with camelCase
 * keys, unlike the snake_case keys used elsewhere. Its ToRaw turns the attachment into a cache
 * row. The parent report id is passed in because the attachment JSON does not carry it.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Json
{
    public class InterventionReportConflictJson
    {
        [JsonProperty("intervention_report_id")]
        public string Id { get; set; }

        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate { get; set; }

        [JsonProperty("intervention_id")]
        public string InterventionId { get; set; }

        [JsonProperty("intervention_report_number")]
        public string InterventionReportNumber { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("is_validated")]
        public bool IsValidated { get; set; }

        /// <summary>
        /// Nullable, so a missing or null value deserializes to null rather than to a default date.
        /// </summary>
        [JsonProperty("archive_date")]
        public DateTimeOffset? ArchiveDate { get; set; }

        [JsonProperty("reopen_date")]
        public DateTimeOffset? ReopenDate { get; set; }

        /// <summary>
        /// Left null when the key is absent from the response, so callers iterating it need a null
        /// check.
        /// </summary>
        [JsonProperty("attachments")]
        public IList<InterventionReportAttachmentConflict> Attachments { get; set; }

        [JsonProperty("items")]
        public IList<InterventionReportItemConflict> Items { get; set; }
    }

    public class InterventionReportAttachmentConflict
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("displayType")]
        public string DisplayType { get; set; }
        [JsonProperty("isAddedInAppendix")]
        public bool IsAddedInAppendix { get; set; }

        /// <summary>
        /// The report id comes from the argument, not from the JSON. Every other field is copied
        /// unchanged.
        /// </summary>
        public InterventionReportAttachmentRaw ToRaw(string interventionReportId)
        {
            return new InterventionReportAttachmentRaw
            {
                Id = Id,
                InterventionReportId = interventionReportId,
                Name = Name,
                FileExtension = FileExtension,
                DisplayType = DisplayType,
                IsAddedInAppendix = IsAddedInAppendix
            };
        }
    }
}
