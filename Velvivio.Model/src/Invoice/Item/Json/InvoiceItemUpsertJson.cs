/*
 * Builds the JSON body sent to create or update an invoice line from an IInvoiceItem. The type is
 * nested as an InvoiceItemTypeJson object, users become summary JSON objects, and InvoiceId is not
 * included. The static ToJson is the path InvoiceItem uses, and it applies a create-only rule to
 * the validator that the constructor does not.
 */
using Velvivio.Model.Invoice.ItemType.Json;
using Velvivio.Model.UserSummary.Json;
using Velvivio.Model.Validator.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.Item.Json
{
    public class InvoiceItemUpsertJson
    {
        /// <summary>
        /// Needed by the object initializer in ToJson and by Json.NET when it builds instances
        /// while reading.
        /// </summary>
        public InvoiceItemUpsertJson()
        {
        }

        /// <summary>
        /// Maps the same fields as ToJson but copies the validator whenever one is set, whatever
        /// the operation. Any change to the field mapping must be made in both places.
        /// </summary>
        public InvoiceItemUpsertJson(IInvoiceItem invoiceItem)
        {
            Id            = invoiceItem.Id.ToString();
            LineNumber    = invoiceItem.LineNumber;
            Type          = invoiceItem.Type.ToJson();
            Designation   = invoiceItem.Designation;
            Quantity      = invoiceItem.Quantity;
            UnitPrice     = invoiceItem.UnitPrice;
            TaxRate       = invoiceItem.TaxRate;
            Creator       = invoiceItem.Creator == null ? null : new UserSummaryJson(invoiceItem.Creator);
            Modifier      = invoiceItem.Modifier == null ? null : new UserSummaryJson(invoiceItem.Modifier);
            Validator     = invoiceItem.Validator == null ? null : new ValidatorSummaryJson(invoiceItem.Validator);
        }

        [JsonProperty("invoice_item_id")]
        public string                        Id            { get; set; }

        [JsonProperty("line_number")]
        public int                           LineNumber    { get; set; }

        [JsonProperty("type")]
        public InvoiceItemTypeJson           Type          { get; set; }

        [JsonProperty("designation")]
        public string                        Designation   { get; set; }

        [JsonProperty("quantity")]
        public float                         Quantity      { get; set; }

        [JsonProperty("unit_price")]
        public float                         UnitPrice     { get; set; }

        [JsonProperty("tax_rate")]
        public float                         TaxRate       { get; set; }

        [JsonProperty("creator", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryJson               Creator       { get; set; }

        [JsonProperty("modifier", NullValueHandling = NullValueHandling.Ignore)]
        public UserSummaryJson               Modifier      { get; set; }

        [JsonProperty("validator", NullValueHandling = NullValueHandling.Ignore)]
        public ValidatorSummaryJson          Validator     { get; set; }

        /// <summary>
        /// The validator is sent only when isCreate is true and a validator exists; for example,
        /// isCreate false with a validator set yields no validator key. The settings ignore every
        /// null property, not just the annotated ones, so a null Designation is also omitted. The
        /// empty strings produced for an Unknown type or a missing associated id are still written.
        /// A null Type throws before serialization starts.
        /// </summary>
        public static string ToJson(IInvoiceItem invoiceItem, bool isCreate)
        {
            return JsonConvert.SerializeObject(
                new InvoiceItemUpsertJson
                {
                    Id               = invoiceItem.Id.ToString(),
                    LineNumber      = invoiceItem.LineNumber,
                    Type            = invoiceItem.Type.ToJson(),
                    Designation     = invoiceItem.Designation,
                    Quantity        = invoiceItem.Quantity,
                    UnitPrice       = invoiceItem.UnitPrice,
                    TaxRate         = invoiceItem.TaxRate,
                    Creator         = invoiceItem.Creator == null
                        ? null
                        : new UserSummaryJson(invoiceItem.Creator),
                    Modifier        = invoiceItem.Modifier == null
                        ? null
                        : new UserSummaryJson(invoiceItem.Modifier),
                    Validator       = invoiceItem.Validator == null || !isCreate
                        ? null
                        : new ValidatorSummaryJson(invoiceItem.Validator)
                },
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
    }
}
