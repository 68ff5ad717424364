/*
 * Response shape that bundles a report, its attachments, its items and the all_items_validated
 * flag. The report is read straight into the InterventionReportRaw cache type, whose JsonProperty
 * names make that possible.
 */
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Attachment.Json;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model.InterventionReport.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Json
{
    public class InterventionReportValidateAvailableJson
    {
        [JsonProperty("intervention_report")]
        public InterventionReportRaw InterventionReport { get; set; }

        [JsonProperty("attachments")]
        public IList<InterventionReportAttachmentJson> Attachments { get; set; }

        [JsonProperty("items")]
        public IList<InterventionReportItemJson> Items { get; set; }

        [JsonProperty("all_items_validated")]
        public bool AllItemsValidated { get; set; }
    }
}
