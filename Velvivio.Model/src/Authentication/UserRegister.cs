/*
 * Registration payload sent as JSON, with a default colour set in the constructor. ToJson returns
 * an empty string unless username, password, email, first name and last name are all non-empty.
 */
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Velvivio.Model.Authentication
{
    public class UserRegister : IUserRegister
    {
        public UserRegister()
        {
            // Preset so the payload carries a colour even when the caller never sets one.
            Color = "#1C84C6";
        }

        [JsonProperty("username")]public string Username { get; set; }
        [JsonProperty("password")] public string Password { get; set; }
        [JsonProperty("email")] public string Email { get; set; }
        /// <summary>
        /// Phone is left out when null, while the other null fields are written as JSON null.
        /// </summary>
        [JsonProperty("phone", NullValueHandling = NullValueHandling.Ignore)] public string Phone { get; set; }
        [JsonProperty("phone_country_code")] public string PhoneCountryCode { get; set; }
        [JsonProperty("firstname")] public string Firstname { get; set; }
        [JsonProperty("lastname")] public string Lastname { get; set; }
        /// <summary>
        ///     HEXADECIMAL String value
        /// </summary>
        [JsonProperty("color")] public string Color { get; set; }
        [JsonProperty("activity_domains_selected")] public List<string> ActivityDomainsSelected { get; set; }

        /// <summary>
        /// Phone, country code, colour and activity domains are not required for a payload to count
        /// as valid.
        /// </summary>
        [JsonIgnore]
        private bool IsValid => (new[] { Username, Password, Email, Firstname, Lastname }).All(property => !property.IsNullOrEmpty());

        public string ToJson()
        {
            return IsValid ? JsonConvert.SerializeObject(this) : string.Empty;
        }
    }
}
