/*
 * Catalog record mapped from snake_case JSON keys by Json.NET and stored in SQLite, with the
 * catalog_id string as primary key; year is kept as a string.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Catalog.Raw
{
    public class CatalogRaw : SQLiteObject
    {
        [JsonProperty("catalog_id")]
        [PrimaryKey]
        [Indexed]
        public string Id { get; set; }

        [JsonProperty("supplier_name")]
        public string SupplierName { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("year")]
        public string Year { get; set; }
    }
}
