/*
 * Builds the body of a validation request. It holds the ids of the items to validate and one
 * validator summary that applies to all of them. ToJson constructs and serializes in one step and
 * drops null fields.
 */
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Validator;
using Velvivio.Model.Validator.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Item.Json
{
    public class ValidateInterventionReportItemJson
    {
        /// <summary>
        /// Ids are read into a new list at construction, so later changes to the input list do not
        /// alter the payload. An empty list yields "items": []. A null list makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public ValidateInterventionReportItemJson(IList<IInterventionReportItem> items, IValidatorSummary validator)
        {
            Items = items.Select(i => i.Id.ToString()).ToList();
            Validator = new ValidatorSummaryJson(validator);
        }

        [JsonProperty("items")]
        public List<string> Items { get; set; }

        [JsonProperty("validator")]
        public ValidatorSummaryJson Validator { get; set; }


        /// <summary>
        /// Null fields are omitted from the output rather than written as null.
        /// </summary>
        public static string ToJson(IList<IInterventionReportItem> items, IValidatorSummary validator)
        {
            return JsonConvert.SerializeObject(new ValidateInterventionReportItemJson(items, validator), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}
