/*
 * Builds the JSON body for updating an intervention attachment, which carries the name and, only
 * when there are bytes, the new content.
 */
using System;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Attachment.Json
{
    public class InterventionAttachmentUpdateJson
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)] public string Content { get; set; }

        public static string ToJson(IInterventionAttachmentInfo attachment, byte[] content)
        {
            var json = new InterventionAttachmentUpdateJson
            {
                Name = attachment.Name
            };

            // Null or zero-length content leaves Content null, and the Ignore setting then drops
            // the key, so only the name is sent.
            if (content != null && content.Length > 0)
            {
                json.Content = Convert.ToBase64String(content);
            }

            return JsonConvert.SerializeObject(json);
        }
    }
}
