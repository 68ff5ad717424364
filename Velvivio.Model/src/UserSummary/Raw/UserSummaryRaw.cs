/*
 * JSON-mapped user summary with the id as an unparsed string. UserSummary parses it into a Guid
 * and ToRaw writes it back.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.UserSummary.Raw
{
    public class UserSummaryRaw
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }
    }
}
