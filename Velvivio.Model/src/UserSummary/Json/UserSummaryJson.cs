/*
 * Outgoing JSON shape for a user summary, built from an IUserSummary: the id is converted with
 * ToString and the names copied. Private setters fix the values after construction.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.UserSummary.Json
{
    public class UserSummaryJson
    {
        public UserSummaryJson(IUserSummary user)
        {
            UserId = user.UserId.ToString();
            Firstname = user.Firstname;
            Lastname = user.Lastname;
        }


        [JsonProperty("user_id")]
        public string UserId { get; private set; }

        [JsonProperty("firstname")]
        public string Firstname { get; private set; }

        [JsonProperty("lastname")]
        public string Lastname { get; private set; }
    }
}
