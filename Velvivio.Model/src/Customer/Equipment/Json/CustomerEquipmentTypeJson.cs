/*
 * Equipment type in JSON form: its own id under "type_id", the id of its mark under "mark_id", and
 * a name.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentTypeJson
    {
        [JsonProperty("type_id")]
        public string Id { get; set; }

        [JsonProperty("mark_id")]
        public string MarkId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
