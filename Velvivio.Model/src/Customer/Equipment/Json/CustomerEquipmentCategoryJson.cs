/*
 * The wire shape of an equipment category, whose id goes out under the key category_id.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentCategoryJson
    {
        [JsonProperty("category_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
