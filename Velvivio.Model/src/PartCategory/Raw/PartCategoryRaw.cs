/*
 * SQLite row, also read from JSON, for a part category. Ids are kept as strings, and the parent
 * and catalog id columns are indexed along with the key.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.PartCategory.Raw
{
	public class PartCategoryRaw : SQLiteObject
	{
		[JsonProperty("category_id"), PrimaryKey, Indexed]
		public string Id { get; set; }

		[JsonProperty("parent_category_id"), Indexed]
		public string ParentCategoryId { get; set; }

		[JsonProperty("catalog_id"), Indexed]
		public string CatalogId { get; set; }

		[JsonProperty("label")]
		public string Label { get; set; }
	}
}
