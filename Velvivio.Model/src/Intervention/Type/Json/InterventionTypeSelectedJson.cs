/*
 * Serializable copy of a selected type, built from an IInterventionTypeSelected that must be
 * non-null. AsString turns the category into its text code, so an unrecognised category is written
 * as "other".
 */
using Velvivio.Model.Intervention.Type;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Type.Json
{
	public class InterventionTypeSelectedJson
	{
		public InterventionTypeSelectedJson(IInterventionTypeSelected type)
		{
			Name = type.Name;
			Color = type.Color;
			Category = type.Category.AsString();
		}

		[JsonProperty("name")]
		public string Name { get; private set; }
		[JsonProperty("color")]
		public string Color { get; private set; }
		[JsonProperty("category")]
		public string Category { get; private set; }
	}
}
