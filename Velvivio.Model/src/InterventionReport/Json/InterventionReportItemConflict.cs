/*
 * An item as it appears in a conflict response. It differs from InterventionReportItemJson in two
 * ways: the type is a nested object, and there is no report id. ToRaw flattens it into a cache
 * row. It takes the report id from the caller, lifts the type code and associated id out of the
 * nested object, and serializes the summaries to JSON text.
 */
using System;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Model.InterventionReport.ItemType.Json;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Json
{
    public class InterventionReportItemConflict
    {
        [JsonProperty("intervention_report_item_id")]
        public string Id { get; set; }

        [JsonProperty("line_number")]
        public int LineNumber { get; set; }

        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        [JsonProperty("type")]
        public InterventionReportItemTypeJson Type { get; set; }

        [JsonProperty("designation")]
        public string Designation { get; set; }

        [JsonProperty("quantity")]
        public float Quantity { get; set; }

        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw Creator { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw Modifier { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryRaw Validator { get; set; }

        /// <summary>
        /// Type must be non-null, otherwise reading Type.ItemType throws NullReferenceException. A
        /// null associated id stays null here, whereas InterventionReportItem.ToRaw stores an empty
        /// string in that case.
        /// </summary>
        public InterventionReportItemRaw ToRaw(string interventionReportId)
        {
            return new InterventionReportItemRaw
            {
                Id = Id,
                InterventionReportId = interventionReportId,
                LineNumber = LineNumber,
                Date = Date,
                ItemType = Type.ItemType,
                ItemTypeAssocId = Type.ItemTypeAssocId,
                Designation = Designation,
                Quantity = Quantity,
                Creator = Creator != null ? JsonConvert.SerializeObject(Creator) : null,
                Modifier = Modifier != null ? JsonConvert.SerializeObject(Modifier) : null,
                Validator = Validator != null ? JsonConvert.SerializeObject(Validator) : null
            };
        }
    }
}
