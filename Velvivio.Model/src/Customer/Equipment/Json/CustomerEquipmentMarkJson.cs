/*
 * Equipment mark in JSON form, with its id under "mark_id" and a name.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentMarkJson
    {
        [JsonProperty("mark_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
