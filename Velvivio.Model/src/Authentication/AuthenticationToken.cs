/*
 * Holds a token string that Json.NET reads and writes under the "value" key; the parameterless
 * constructor lets the deserializer create an empty instance.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Authentication
{
    public class AuthenticationToken : IAuthenticationToken
    {
        public AuthenticationToken(string value)
        {
            Value = value;
        }

        public AuthenticationToken()
        {
        }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
