/*
 * Longitude and latitude read from JSON; a key that is absent leaves its value at 0.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Raw
{
    public class LocationRaw
    {
        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }
    }
}
