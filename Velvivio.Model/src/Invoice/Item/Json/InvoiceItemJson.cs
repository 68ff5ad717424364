/*
 * Reads one invoice line as the server lists it, with the item type as two flat strings, and turns
 * it into an InvoiceItemRaw row. Creator, modifier and validator arrive as raw summary objects.
 * ToRaw writes them back to JSON text, because the row stores each one as a single string column.
 */
using Newtonsoft.Json;
using Velvivio.Model.Invoice.Item.Raw;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Invoice.ItemType.Json;
using Velvivio.Model.UserSummary.Json;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator.Json;
using Velvivio.Model.Validator.Raw;

namespace Velvivio.Model.Invoice.Item.Json
{
    public class InvoiceItemJson
    {
        [JsonProperty("invoice_item_id")]
        public string                      Id            { get; set; }

        [JsonProperty("invoice_id")]
        public string                      InvoiceId     { get; set; }

        [JsonProperty("line_number")]
        public int                         LineNumber    { get; set; }

        /// <summary>
        /// The item type is a flat string here, unlike the nested type object used by the upsert
        /// and conflict payloads. ToRaw copies it unchanged, with no mapping through
        /// InvoiceItemTypeHelper.
        /// </summary>
        [JsonProperty("item_type")]
        public string                      ItemType      { get; set; }

        [JsonProperty("item_type_assoc_id")]
        public string                      ItemTypeAssocId { get; set; }

        [JsonProperty("designation")]
        public string                      Designation   { get; set; }

        [JsonProperty("quantity")]
        public float                       Quantity      { get; set; }

        [JsonProperty("unit_price")]
        public float                       UnitPrice     { get; set; }

        [JsonProperty("tax_rate")]
        public float                       TaxRate       { get; set; }

        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw              Creator       { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryRaw              Modifier      { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryRaw         Validator     { get; set; }

        /// <summary>
        /// Copies all scalar fields as received, including empty or null ids and type strings. Only
        /// the three summaries are transformed: each is serialized when present and left null
        /// otherwise, matching what InvoiceItem.ToRaw writes to the same columns.
        /// </summary>
        public InvoiceItemRaw              ToRaw()
        {
            return new InvoiceItemRaw
            {
                Id                  = Id,
                InvoiceId           = InvoiceId,
                LineNumber          = LineNumber,
                ItemType            = ItemType,
                ItemTypeAssocId     = ItemTypeAssocId,
                Designation         = Designation,
                Quantity            = Quantity,
                UnitPrice           = UnitPrice,
                TaxRate             = TaxRate,
                Creator             = Creator != null ? JsonConvert.SerializeObject(Creator) : null,
                Modifier            = Modifier != null ? JsonConvert.SerializeObject(Modifier) : null,
                Validator           = Validator != null ? JsonConvert.SerializeObject(Validator) : null,
            };
        }
    }
}
