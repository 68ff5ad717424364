/*
 * Name, colour and category code of the type chosen for an intervention. This is the shape
 * serialized into the Type text of an intervention cache row.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionTypeSelectedRaw
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("color")]
		public string Color { get; set; }
		[JsonProperty("category")]
		public string Category { get; set; }
	}
}
