/*
 * JSON envelope for a user list: the users array plus a latest-updated date kept as an unparsed
 * string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velvivio.Model.User.Json
{
    public class UsersJson
    {
        [JsonProperty("latest_updated_date")]
        public string LatestUpdatedDate { get; set; }

        [JsonProperty("users")]
        public IList<UserJson> Users { get; set; }
    }
}
