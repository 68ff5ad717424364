/*
 * Login response body: a token and a flag marking the account read-only.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Authentication.Json
{
    public class AuthenticationJson
    {
        [JsonProperty("token")] public string Token { get; set; }
        [JsonProperty("is_readonly")] public bool IsReadonly { get; set; }
    }
}
