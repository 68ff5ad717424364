/*
 * Extra attributes of a geocoding feature. Accuracy is read from a JSON string by
 * StringEnumConverter, which maps the text to an AccuracyEnum member and fails on text matching
 * none. The other fields are optional strings that may stay null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Velvivio.Model.Mapbox.Geocoding
{
	public class Properties
	{
		[JsonProperty("accuracy"), JsonConverter(typeof(StringEnumConverter))]
		public AccuracyEnum Accuracy { get; set; }

		[JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
		public string Address { get; set; }

		[JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
		public string Category { get; set; }

		[JsonProperty("maki", NullValueHandling = NullValueHandling.Ignore)]
		public string Maki { get; set; }

		[JsonProperty("wikidata", NullValueHandling = NullValueHandling.Ignore)]
		public string WikiData { get; set; }

		[JsonProperty("short_code", NullValueHandling = NullValueHandling.Ignore)]
		public string ShortCode { get; set; }
	}
}
