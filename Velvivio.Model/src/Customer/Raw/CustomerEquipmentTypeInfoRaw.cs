/*
 * Cached SQLite row for an equipment type, read from JSON. Each type names its mark through the
 * indexed MarkId, so types can be listed per mark.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentTypeInfoRaw : SQLiteObject
    {
        [JsonProperty("type_id"), PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("mark_id"), Indexed]
        public string MarkId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
