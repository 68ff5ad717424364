using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.ItemType.Json
{
    public class InvoiceItemTypeJson
    {
        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("item_type_assoc_id")]
        public string ItemTypeAssocId { get; set; }

        /// <summary>
        /// A missing associated id becomes an empty string, not null, so serializers set to ignore
        /// nulls still write the key. An Unknown type likewise writes an empty item_type.
        /// </summary>
        public static InvoiceItemTypeJson ToJson(IInvoiceItemType invoiceItemType)
        {
            return new InvoiceItemTypeJson
            {
                ItemType = invoiceItemType.ItemType.AsString(),
                ItemTypeAssocId = invoiceItemType.ItemTypeAssocId.HasValue
                    ? invoiceItemType.ItemTypeAssocId.Value.ToString()
                    : string.Empty,
            };
        }
    }
}
