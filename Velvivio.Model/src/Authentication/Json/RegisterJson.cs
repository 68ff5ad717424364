/*
 * Registration response body carrying only the server's success message.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Authentication.Json
{
    public class RegisterJson
    {
        [JsonProperty("successMessage")] public string SuccessMessage { get; set; }
    }
}
