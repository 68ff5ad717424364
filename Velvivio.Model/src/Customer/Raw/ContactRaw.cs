/*
 * Flat JSON shape of a contact, with snake_case property names. Civility travels as an encoded
 * string, and the address travels as a nested AddressRaw object.
 */
using Velvivio.Model.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Customer.Raw
{
    public class ContactRaw
    {
        /// <summary>
        /// Contact decodes this string with CustomerCivilityHelper.ToEnum and writes it back with
        /// AsString.
        /// </summary>
        [JsonProperty("civility")]
        public string CivilityEncoded { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }

        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("address")]
        public AddressRaw Address { get; set; }

        [JsonProperty("home_phone_number")]
        public string HomePhoneNumber { get; set; }

        [JsonProperty("home_phone_country_code")]
        public string HomePhoneCountryCode { get; set; }

        [JsonProperty("mobile_phone_number")]
        public string MobilePhoneNumber { get; set; }

        [JsonProperty("mobile_phone_country_code")]
        public string MobilePhoneCountryCode { get; set; }
        
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
