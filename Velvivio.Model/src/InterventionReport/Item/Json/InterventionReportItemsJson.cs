/*
 * Envelope of an item list response: the items plus latest_updated_date, which is kept as a raw
 * string and not parsed into a date here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Item.Json
{
    public class InterventionReportItemsJson
    {
        [JsonProperty("latest_updated_date")]
        public string LatestUpdatedDate { get; set; }

        [JsonProperty("items")]
        public IList<InterventionReportItemJson> Items { get; set; }
    }
}
