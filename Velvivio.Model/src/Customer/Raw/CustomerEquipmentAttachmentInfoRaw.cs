/*
 * Cached SQLite row for one equipment attachment, read from JSON. It is keyed by attachment id.
 * The client and equipment ids are indexed, so attachments can be looked up by client or by
 * equipment, and the name and file extension are kept separately.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentAttachmentInfoRaw : SQLiteObject
    {
        [JsonProperty("attachment_id"), PrimaryKey, Indexed] 
        public string Id { get; set; }

        [JsonProperty("client_id"), Indexed]
        public string ClientId { get; set; }

        [JsonProperty("equipment_id"), Indexed]
        public string EquipmentId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("file_extension")]
        public string FileExtension { get; set; }
    }
}
