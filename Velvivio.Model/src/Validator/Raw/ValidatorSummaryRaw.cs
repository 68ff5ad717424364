/*
 * JSON-mapped validation record: Newtonsoft parses the at value into a DateTimeOffset, while the
 * validator id in by stays an unparsed string.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Validator.Raw
{
    public class ValidatorSummaryRaw
    {
        [JsonProperty("at")]
        public DateTimeOffset At { get; set; }

        [JsonProperty("by")]
        public string By { get; set; }

        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }
    }
}
