using Velvivio.Model.Document.Attachment;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.InterventionReport.Attachment.Json
{
    /// <summary>
    /// Define a Intervention Report attachment model used for creation.
    /// </summary>
    public class InterventionReportAttachmentCreateJson
    {
        /// <summary>
        ///     Get or set data base unique identifier of the attachment.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        ///     Get or set the user friendly name of the attachment.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///     Get or set the file extension (such as .pdf) of the attachment.
        /// </summary>
        [JsonProperty("file_extension")]
        public string FileExtension { get; set; }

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
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// Convert the attachment information to JSON data.
        /// </summary>
        /// <param name="attachment">The source attachment.</param>
        /// <param name="content">The content of the file</param>
        /// <returns>The json.</returns>
        public static string ToJson(IInterventionReportAttachmentInfo attachment, byte[] content)
        {
            // Convert.ToBase64String throws ArgumentNullException when content is null, so a
            // create call always needs file bytes. An empty array gives an empty string.
            var json = new InterventionReportAttachmentCreateJson
            {
                Id = attachment.AttachmentId.ToString(),
                Name = attachment.Name,
                FileExtension = attachment.FileExtension,
                DisplayType = AttachmentDisplayTypeHelper.AsString(attachment.DisplayType),
                IsAddedInAppendix = attachment.IsAddedInAppendix,
                Content = Convert.ToBase64String(content)
            };

            // Every property is written, including a null name or extension, because no null
            // handling is set here.
            return JsonConvert.SerializeObject(json);
        }
    }
}
