/*
 * Envelope for a list of invoice lines in server shape, paired with a date string that is kept as
 * received and not parsed.
 */
using System.Collections.Generic;
using Velvivio.Model.Invoice.ItemType;
using Newtonsoft.Json;
using Velvivio.Model.Validator;
using Velvivio.Model.Validator.Json;

namespace Velvivio.Model.Invoice.Item.Json
{
    public class InvoicesItemsJson
    {
        [JsonProperty("latest_updated_date")]
        public string                   LatestUpdatedDate   { get; set; }

        [JsonProperty("items")]
        public IList<InvoiceItemJson>   Items               { get; set; }
    }
}
