/*
 * Contract for an invoice attachment, matching the intervention report attachment member for
 * member, except for the owner id and the returned types.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Invoice.Attachment.Raw;

namespace Velvivio.Model.Invoice.Attachment
{
    public interface IInvoiceAttachmentInfo
    {
        System.Guid AttachmentId { get; }
        System.Guid InvoiceId { get; }
        string Name { get; set; }
        string FileExtension { get; set; }
        FileTypeEnum FileType { get; }
        AttachmentDisplayTypeEnum DisplayType { get; }
        bool IsAddedInAppendix { get; }

        /// <summary>
        /// Display type and the appendix flag have no setters, so this call is the way to change
        /// them.
        /// </summary>
        IInvoiceAttachmentInfo Update(string name, AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix);
        string ToJson(bool isCreate, byte[] content);
        InvoiceAttachmentRaw ToRaw();
    }
}
