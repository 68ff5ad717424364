/*
 * Outgoing JSON shape recording who validated something and when, built from an IValidatorSummary.
 * The timestamp goes through the ToZeroUtc extension and the validator id through ToString, while
 * the names copy unchanged.
 */
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;


namespace Velvivio.Model.Validator.Json
{
    public class ValidatorSummaryJson
    {
        public ValidatorSummaryJson(IValidatorSummary validator)
        {
            At = validator.At.ToZeroUtc();
            By = validator.By.ToString();
            Firstname = validator.Firstname;
            Lastname = validator.Lastname;
        }


        [JsonProperty("at")]
        public string At { get; private set; }

        [JsonProperty("by")]
        public string By { get; private set; }

        [JsonProperty("firstname")]
        public string Firstname { get; private set; }

        [JsonProperty("lastname")]
        public string Lastname { get; private set; }
    }
}
