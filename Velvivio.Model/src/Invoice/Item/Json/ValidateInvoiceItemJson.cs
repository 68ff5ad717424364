/*
 * Builds a body that names a set of invoice lines by their id strings together with one
 * validator's JSON summary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Velvivio.Model.Validator;
using Velvivio.Model.Validator.Json;

namespace Velvivio.Model.Invoice.Item.Json
{
    public class ValidateInvoiceItemJson
    {
        public ValidateInvoiceItemJson(IList<IInvoiceItem> items, IValidatorSummary validator)
        {
            Items      = items.Select(i => i.Id.ToString()).ToList();
            Validator  = new ValidatorSummaryJson(validator);
        }

        [JsonProperty("items")]
        public List<string>    Items       { get; set; }

        [JsonProperty("validator")]
        public ValidatorSummaryJson   Validator   { get; set; }

        /// <summary>
        /// An empty list yields an empty items array, and a null list throws from Select. Null
        /// handling applies to the outer properties during serialization.
        /// </summary>
        public static string ToJson(IList<IInvoiceItem> items, IValidatorSummary validator)
        {
            return JsonConvert.SerializeObject(
                    new ValidateInvoiceItemJson(items, validator),
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
        }
    }
}
