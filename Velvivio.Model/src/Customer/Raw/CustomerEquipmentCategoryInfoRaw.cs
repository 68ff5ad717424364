/*
 * Cached SQLite row mapping an equipment category id, its primary key, to a display name read from
 * JSON.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentCategoryInfoRaw : SQLiteObject
    {
        [JsonProperty("category_id"), PrimaryKey, Indexed] 
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
