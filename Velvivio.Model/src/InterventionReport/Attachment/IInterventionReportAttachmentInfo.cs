using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Raw;

namespace Velvivio.Model.InterventionReport.Attachment
{
    /// <summary>
    /// Application model interface for the attachment information definition.
    /// </summary>
    public interface IInterventionReportAttachmentInfo
    {
        /// <summary>
        ///     Get the database unique identifier of the attachment.
        /// </summary>
        System.Guid AttachmentId { get; }

        /// <summary>
        ///     Get the unique identifier of the parent intervention report that owns this attachment.
        /// </summary>
        System.Guid InterventionReportId { get; }

        /// <summary>
        ///     The user friendly name of the attachment.
        /// </summary>
        string Name { get; }

        /// <summary>
        ///     Get the file extension (such as .pdf) of the attachment.
        /// </summary>
        string FileExtension { get; }

        /// <summary>
        ///     Get the intervention report attachment file type.
        /// </summary>
        FileTypeEnum FileType { get; }

        /// <summary>
        ///     Get the display type of the attachment.
        /// </summary>
        AttachmentDisplayTypeEnum DisplayType { get; }

        /// <summary>
        ///     Get a value indicating if the attachment should be added in the report appendix.
        /// </summary>
        bool IsAddedInAppendix { get; }

        /// <summary>
        ///     Update the modifiable properties.
        /// </summary>
        /// <param name="name">The user friendly name of the intervention report attachment.</param>
        /// <param name="displayType">The display type of the attachment.</param>
        /// <param name="isAddedInAppendix">The value indicating if the picture should be added in the appendix.</param>
        /// <returns>The new intervention report attachment.</returns>
        IInterventionReportAttachmentInfo Update(string name, AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix);

        /// <summary>
        /// Get the json data from an intervention report attachment.
        /// </summary>
        /// <param name="isCreate">The value indicating if the json is for create.</param>
        /// <param name="content">The content of the file if exist.</param>
        /// <returns>The json.</returns>
        string ToJson(bool isCreate, byte[] content);

        /// <summary>
        /// Get the raw model from the current attachment information.
        /// </summary>
        /// <returns>The raw model.</returns>
        InterventionReportAttachmentRaw ToRaw();
    }
}
