/*
 * Response body carrying a single authorized flag.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Authentication.Json
{
    public class UserAuthorizationJson
    {
        [JsonProperty("authorized")] public bool Authorized { get; set; }
    }
}
