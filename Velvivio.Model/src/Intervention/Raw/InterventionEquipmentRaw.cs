/*
 * Cache row linking an intervention to an equipment item, filled from JSON. Both foreign ids are
 * indexed so the link can be searched from either side.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionEquipmentRaw : SQLiteObject
	{
		[JsonProperty("intervention_equipment_id")]
		[PrimaryKey, Indexed]
		public string Id { get; set; }
		[JsonProperty("intervention_id")]
		[Indexed]
		public string InterventionId { get; set; }
		[JsonProperty("equipment_id")]
		[Indexed]
		public string EquipmentId { get; set; }
	}
}
