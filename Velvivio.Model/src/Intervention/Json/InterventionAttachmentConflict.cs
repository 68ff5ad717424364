/*
 * Deserialization target for an attachment in a conflict payload, turned into a raw attachment row
 * carrying the caller's intervention id. The id strings are copied as received and are not parsed.
 */
using Velvivio.Model.Intervention.Raw;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionAttachmentConflict
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("fileExtension")] public string FileExtension { get; set; }
        [JsonProperty("name")] public string Name { get; set; }

        public InterventionAttachmentRaw ToRaw(string interventionId)
        {
            return new InterventionAttachmentRaw
            {
                Id = Id,
                InterventionId = interventionId,
                Name = Name,
                FileExtension = FileExtension
            };
        }
    }
}
