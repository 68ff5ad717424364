/*
 * Reads travel options from JSON and converts them for storage. ToRaw keeps the starting point and
 * serializes the nested address to a JSON string, where a null address becomes "null".
 * LastUpdatedAt is not copied.
 */
using Velvivio.Model.Raw;
using Velvivio.Model.Travel.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Travel.Json
{
    public class TravelOptionsJson
    {
        [JsonProperty("starting_point")]
        public string StartingPoint { get; set; }

        [JsonProperty("address")]
        public AddressRaw Address { get; set; }

		[JsonProperty("last_updated_at")]
        public string LastUpdatedAt { get; set; }

		public TravelOptionsDetailsRaw ToRaw()
		{
			return new TravelOptionsDetailsRaw
			{
				StartingPoint = StartingPoint,
				Address = JsonConvert.SerializeObject(Address)
			};
		}
    }
}
