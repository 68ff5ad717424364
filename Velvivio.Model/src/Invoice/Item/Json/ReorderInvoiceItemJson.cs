/*
 * Sends only an item's id and its current line number; all other fields of the item are left out
 * of this payload.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.Item.Json
{
    public class ReorderInvoiceItemJson
    {
        public ReorderInvoiceItemJson(IInvoiceItem item)
        {
            Id                 = item.Id.ToString();
            LineNumber         = item.LineNumber;
        }

        [JsonProperty("invoice_item_id")]
        public string        Id                { get; set; }

        [JsonProperty("line_number")]
        public int           LineNumber        { get; set; }
    }
}
