/*
 * Builds the request bodies sent when items are created, updated or reordered. ToJson copies an
 * IInterventionReportItem into the upsert shape. It nests the type as its own object, formats the
 * date as a string with ToZeroUtc, and wraps users and the validator in their JSON types. Null
 * fields are dropped from the output. ReorderInterventionReportItemJson carries only the id and
 * the line number.
 */
using Velvivio.Model.InterventionReport.ItemType.Json;
using Velvivio.Model.UserSummary.Json;
using Velvivio.Model.Validator.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Item.Json
{
    public class InterventionReportItemUpsertJson
    {
        [JsonProperty("intervention_report_item_id")]
        public string Id { get; set; }

        [JsonProperty("line_number")]
        public int LineNumber { get; set; }

        /// <summary>
        /// The date is kept as a preformatted string, unlike the DateTimeOffset used in the
        /// response shape.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("type")]
        public InterventionReportItemTypeJson Type { get; set; }

        [JsonProperty("designation")]
        public string Designation { get; set; }

        [JsonProperty("quantity")]
        public float Quantity { get; set; }

        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryJson Creator { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryJson Modifier { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryJson Validator { get; set; }

        /// <summary>
        /// The parent report id is not part of this payload. Example: with isCreate false,
        /// Validator is set to null even when the item has one, so NullValueHandling.Ignore leaves
        /// the "validator" key out entirely. A null creator or modifier is also omitted, not
        /// written as null.
        /// </summary>
        public static string ToJson(IInterventionReportItem interventionReportItem, bool isCreate)
        {
            return JsonConvert.SerializeObject(new InterventionReportItemUpsertJson
            {
                Id = interventionReportItem.Id.ToString(),
                LineNumber = interventionReportItem.LineNumber,
                Date = interventionReportItem.Date.ToZeroUtc(),
                Type = interventionReportItem.Type.ToJson(),
                Designation = interventionReportItem.Designation,
                Quantity = interventionReportItem.Quantity,
                Creator = interventionReportItem.Creator == null ? null : new UserSummaryJson(interventionReportItem.Creator),
                Modifier = interventionReportItem.Modifier == null ? null : new UserSummaryJson(interventionReportItem.Modifier),
                Validator = interventionReportItem.Validator == null || !isCreate ? null : new ValidatorSummaryJson(interventionReportItem.Validator)
            }, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }

    /// <summary>
    /// One entry of a reorder request. It is serialized with whatever settings the caller uses,
    /// since it has no ToJson of its own.
    /// </summary>
    public class ReorderInterventionReportItemJson
    {
        public ReorderInterventionReportItemJson(IInterventionReportItem item)
        {
            Id = item.Id.ToString();
            LineNumber = item.LineNumber;
        }

        [JsonProperty("intervention_report_item_id")]
        public string Id { get; set; }

        [JsonProperty("line_number")]
        public int LineNumber { get; set; }
    }
}
