/*
 * Cache row for one intervention attachment, filled from JSON through the snake_case names.
 * InterventionId is indexed so that rows can be looked up by the intervention they belong to.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionAttachmentRaw : SQLiteObject
	{
		[JsonProperty("attachment_id")]
		[PrimaryKey, Indexed]
		public string Id { get; set; }
		[JsonProperty("intervention_id")]
		[Indexed]
		public string InterventionId { get; set; }
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("file_extension")]
		public string FileExtension { get; set; }
	}
}
