/*
 * Contract for an attachment linked to an intervention report. Ids, file type, display type and
 * the appendix flag are read-only; only name and extension have setters.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Raw;

namespace Velvivio.Model.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentInfo
    {
        System.Guid AttachmentId { get; }
        System.Guid InterventionReportId { get; }
        string Name { get; set; }
        string FileExtension { get; set; }
        FileTypeEnum FileType { get; }
        AttachmentDisplayTypeEnum DisplayType { get; }
        bool IsAddedInAppendix { get; }

        /// <summary>
        /// Display type and the appendix flag have no setters, so this call is how they change; it
        /// returns an IInterventionReportAttachmentInfo.
        /// </summary>
        IInterventionReportAttachmentInfo Update(string name, AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix);
        /// <summary>
        /// The interface holds no file bytes; they are passed in only here, together with the
        /// create-or-update flag.
        /// </summary>
        string ToJson(bool isCreate, byte[] content);
        InterventionReportAttachmentRaw ToRaw();
    }
}
