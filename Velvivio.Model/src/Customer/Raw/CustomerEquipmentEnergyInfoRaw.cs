/*
 * Cached SQLite row mapping an equipment energy id, its primary key, to a display name read from
 * JSON.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentEnergyInfoRaw : SQLiteObject
    {
        [JsonProperty("energy_id"), PrimaryKey, Indexed] 
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
