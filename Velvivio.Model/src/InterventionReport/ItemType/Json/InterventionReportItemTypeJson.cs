/*
 * The nested "type" object used in the upsert and conflict payloads: the item type code and the
 * optional associated id, both as strings.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.ItemType.Json
{
    public class InterventionReportItemTypeJson
    {
        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("item_type_assoc_id")]
        public string ItemTypeAssocId { get; set; }

        /// <summary>
        /// A null associated id stays null, so serializers set to ignore nulls omit the key.
        /// Unknown becomes "" through AsString.
        /// </summary>
        public static InterventionReportItemTypeJson ToJson(IInterventionReportItemType interventionReportItemType)
        {
            return new InterventionReportItemTypeJson
            {
                ItemType = interventionReportItemType.ItemType.AsString(),
                ItemTypeAssocId = interventionReportItemType.ItemTypeAssocId == null ? null : interventionReportItemType.ItemTypeAssocId.ToString()
            };
        }
    }
}
