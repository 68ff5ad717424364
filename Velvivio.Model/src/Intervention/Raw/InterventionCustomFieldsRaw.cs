/*
 * Cache row holding one intervention's custom fields as JSON text. The intervention id is the
 * primary key, so there is one row per intervention.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Intervention.Raw
{
	public class InterventionCustomFieldsRaw : SQLiteObject
	{
		[PrimaryKey]
		public string InterventionId { get; set; }
		public string CustomFields { get; set; }
	}
}
