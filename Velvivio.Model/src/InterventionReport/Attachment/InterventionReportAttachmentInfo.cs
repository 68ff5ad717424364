using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Attachment.Json;
using Velvivio.Model.InterventionReport.Raw;
using System;

namespace Velvivio.Model.InterventionReport.Attachment
{
    /// <summary>
    /// Define a attachment model.
    /// </summary>
    public class InterventionReportAttachmentInfo : IInterventionReportAttachmentInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InterventionReportAttachmentInfo"/> class.
        /// </summary>
        /// <param name="attachmentId">The database unique identifier of the attachment.</param>
        /// <param name="interventionReportId">The unique identifier of the intervention report.</param>
        /// <param name="name">The name of the attachment.</param>
        /// <param name="fileExtension">The file extension (such as .pdf) of the attachment.</param>
        /// <param name="displayType">The display type of the attachment.</param>
        /// <param name="isAddedInAppendix">The value indicating if the attachment should be added in the appendix.</param>
        public InterventionReportAttachmentInfo(Guid attachmentId, Guid interventionReportId, string name, string fileExtension, 
            AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix)
        {
            // The identifiers are fixed here and have no setter, so Update keeps them while the
            // other fields change.
            AttachmentId = attachmentId;
            InterventionReportId = interventionReportId;
            Name = name;
            FileExtension = fileExtension;
            DisplayType = displayType;
            // FileType is not stored; it is computed from FileExtension each time it is read.
            IsAddedInAppendix = isAddedInAppendix;
        }

        /// <summary>
        ///     Get the database unique identifier of the attachment.
        /// </summary>
        public Guid AttachmentId { get; }

        /// <summary>
        ///     Get the unique identifier of the parent intervention report that owns this attachment.
        /// </summary>
        public Guid InterventionReportId { get; }

        /// <summary>
        ///     Get the user friendly name of the attachment.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Get the file extension (such as .pdf) of the attachment.
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        ///     Get the intervention report attachment file type.
        /// </summary>
        public FileTypeEnum FileType => FileTypeHelper.ToEnum(FileExtension);

        /// <summary>
        ///     Get the display type of the attachment.
        /// </summary>
        public AttachmentDisplayTypeEnum DisplayType { get; }

        /// <summary>
        ///     Get a value indicating if the attachment should be added in the report appendix.
        /// </summary>
        public bool IsAddedInAppendix { get; }

        /// <summary>
        ///     Update the modifiable properties.
        /// </summary>
        /// <param name="name">The user friendly name of the intervention report attachment.</param>
        /// <param name="displayType">The display type of the attachment.</param>
        /// <param name="isAddedInAppendix">The value indicating if the picture should be added in the appendix.</param>
        /// <returns>The new intervention report attachment.</returns>
        public IInterventionReportAttachmentInfo Update(string name, AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix)
        {
            // Update returns a new instance instead of changing this one, so every holder of the
            // old reference still sees the old values. The file extension is carried over because
            // it cannot be changed through Update.
            return new InterventionReportAttachmentInfo(AttachmentId, InterventionReportId, name, FileExtension, 
                displayType, isAddedInAppendix);
        }

        /// <summary>
        /// Get the json data from an intervention report attachment.
        /// </summary>
        /// <param name="isCreate">The value indicating if the json is for create.</param>
        /// <param name="content">The content of the file if exist.</param>
        /// <returns>The json.</returns>
        public string ToJson(bool isCreate, byte[] content)
        {
            // Create and update payloads differ. The create payload carries the id and file
            // extension and always encodes the content. The update payload sends only the editable
            // fields, plus content when there is some.
            return isCreate ? InterventionReportAttachmentCreateJson.ToJson(this, content) : InterventionReportAttachmentUpdateJson.ToJson(this, content);
        }

        /// <summary>
        /// Get the raw model from the current attachment information.
        /// </summary>
        /// <returns>The raw model.</returns>
        public InterventionReportAttachmentRaw ToRaw()
        {
            // The raw model stores the identifiers as strings and the display type as the helper's
            // string form, so all values are text except the appendix flag.
            return new InterventionReportAttachmentRaw
            {
                Id = AttachmentId.ToString(),
                InterventionReportId = InterventionReportId.ToString(),
                FileExtension = FileExtension,
                Name = Name,
                DisplayType = AttachmentDisplayTypeHelper.AsString(DisplayType),
                IsAddedInAppendix = IsAddedInAppendix
            };
        }
    }
}
