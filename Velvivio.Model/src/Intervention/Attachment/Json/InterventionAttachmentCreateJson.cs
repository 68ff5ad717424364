/*
 * Builds the JSON body for creating an intervention attachment, with the id, name, extension and
 * the file bytes encoded as Base64.
 */
using System;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Attachment.Json
{
    public class InterventionAttachmentCreateJson
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("file_extension")] public string FileExtension { get; set; }
        [JsonProperty("content")] public string Content { get; set; }

        public static string ToJson(IInterventionAttachmentInfo attachment, byte[] content)
        {
            return JsonConvert.SerializeObject(new InterventionAttachmentCreateJson
            {
                Id = attachment.AttachmentId.ToString(),
                Name = attachment.Name,
                FileExtension = attachment.FileExtension,
                Content = Convert.ToBase64String(content)
            });
        }
    }
}
