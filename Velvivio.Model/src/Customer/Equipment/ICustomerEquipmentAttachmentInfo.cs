/*
 * A file attached to customer equipment, linked by ClientId and EquipmentId. Only Name and
 * FileExtension are settable. No member holds the file bytes, so ToJson takes them as an argument.
 */
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Document.Attachment;

using System;

namespace Velvivio.Model.Customer.Equipment
{
    public interface ICustomerEquipmentAttachmentInfo
    {
        Guid Id { get; }

        Guid ClientId { get; }

        Guid EquipmentId { get; }

        string Name { get; set; }

        string FileExtension { get; set; }

        FileTypeEnum FileType { get; }

        CustomerEquipmentAttachmentInfoRaw ToRaw();

        string ToJson(byte[] content);
    }
}
