using Velvivio.Model.Document.Attachment;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.InterventionReport.Attachment.Json
{
    /// <summary>
    /// Define a Intervention Report attachment model used for update.
    /// </summary>
    public class InterventionReportAttachmentUpdateJson
    {
        /// <summary>
        ///     Get or set the user friendly name of the attachment.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     Get or set the display type of the attachment.
        /// </summary>
        [JsonProperty("display_type")]
        public string DisplayType { get; set; }

        /// <summary>
        ///     Get or set the value indicating if the attachment should be added in the appendix.
        /// </summary>
        [JsonProperty("is_added_in_appendix")]
        public bool IsAddedInAppendix { get; set; }

        /// <summary>
        ///     Get or set the attachment content encoded as Base64.
        /// </summary>
        [JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
        public string Content { get; set; }

        /// <summary>
        /// Convert the attachment information to JSON data.
        /// </summary>
        /// <param name="attachment">The source attachment.</param>
        /// <param name="content">The content of the file</param>
        /// <returns>The json.</returns>
        public static string ToJson(IInterventionReportAttachmentInfo attachment, byte[] content)
        {
            var json = new InterventionReportAttachmentUpdateJson
            {
                Name = attachment.Name,
                DisplayType = AttachmentDisplayTypeHelper.AsString(attachment.DisplayType),
                IsAddedInAppendix = attachment.IsAddedInAppendix
            };

            // Null or empty content leaves Content null. With NullValueHandling.Ignore the
            // "content" key is then left out, so an update can change the metadata without sending
            // the file again.
            if (content != null && content.Length > 0)
            {
                json.Content = Convert.ToBase64String(content);
            }

            // Unlike the create payload, no id is sent here.
            return JsonConvert.SerializeObject(json);
        }
    }
}
