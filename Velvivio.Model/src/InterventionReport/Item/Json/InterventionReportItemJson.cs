/*
 * Maps an item as received in JSON with snake_case keys, and ToRaw copies it into an
 * InterventionReportItemRaw cache row. The type is flat here: item_type and item_type_assoc_id sit
 * at the top level. The date is read as a DateTimeOffset by Json.NET. Nested user and validator
 * summaries are serialized again into JSON strings for storage.
 */
using System;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Item.Json
{
    public class InterventionReportItemJson
    {
        [JsonProperty("intervention_report_item_id")]
        public string Id { get; set; }

        [JsonProperty("intervention_report_id")]
        public string InterventionReportId { get; set; }

        [JsonProperty("line_number")]
        public int LineNumber { get; set; }

        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("item_type_assoc_id")]
        public string ItemTypeAssocId { get; set; }

        [JsonProperty("designation")]
        public string Designation { get; set; }

        [JsonProperty("quantity")]
        public float Quantity { get; set; }

        /// <summary>
        /// A missing or null creator leaves this property null. ToRaw then writes a null column.
        /// </summary>
        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw Creator { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw Modifier { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryRaw Validator { get; set; }

        /// <summary>
        /// Every string is copied as received, with no parsing or checking. An id or item type code
        /// the app does not recognise still reaches the cache unchanged.
        /// </summary>
        public InterventionReportItemRaw ToRaw()
        {
            return new InterventionReportItemRaw
            {
                Id = Id,
                InterventionReportId = InterventionReportId,
                LineNumber = LineNumber,
                Date = Date,
                ItemType = ItemType,
                ItemTypeAssocId = ItemTypeAssocId,
                Designation = Designation,
                Quantity = Quantity,
                Creator = Creator != null ? JsonConvert.SerializeObject(Creator) : null,
                Modifier = Modifier != null ? JsonConvert.SerializeObject(Modifier) : null,
                Validator = Validator != null ? JsonConvert.SerializeObject(Validator) : null
            };
        }
    }
}
