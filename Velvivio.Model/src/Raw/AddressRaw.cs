/*
 * Postal address as exchanged in JSON, with snake_case keys such as zipcode and country_code.
 * TravelOptionsJson embeds it and stores it as a JSON string.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Raw
{
    public class AddressRaw
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("zipcode")]
        public string ZipCode { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country_code")]
        public string CountryCode { get; set; }
    }
}
