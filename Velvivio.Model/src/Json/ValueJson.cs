/*
 * Holds one string under the JSON key "value" and serialises itself with Newtonsoft.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Json
{
	public class ValueJson
	{
		[JsonProperty("value")]
		public string Value { get; set; }

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
