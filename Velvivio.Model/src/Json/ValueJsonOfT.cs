/*
 * Generic form of ValueJson: a value of any type T is serialised under the key "value".
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Json
{
	public class ValueJson<T>
	{
		[JsonProperty("value")]
		public T Value { get; set; }

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
