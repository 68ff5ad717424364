/*
 * Picture entry for a part category, mapped from snake_case JSON and stored in SQLite under the
 * picture id; the catalog and category ids are indexed so queries filtered by either stay fast.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Catalog.Raw
{
    public class PartCategoryPictureInfoRaw : SQLiteObject
    {
        [JsonProperty("picture_id")]
        [PrimaryKey]
        [Indexed]
        public string Id { get; set; }

        [JsonProperty("catalog_id")]
        [Indexed]
        public string CatalogId { get; set; }

        [JsonProperty("category_id")]
        [Indexed]
        public string CategoryId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }
    }
}
