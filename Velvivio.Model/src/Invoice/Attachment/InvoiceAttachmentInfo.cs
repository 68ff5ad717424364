/*
 * Describes one invoice attachment and turns it into three forms: a create request body, an update
 * request body, or an InvoiceAttachmentRaw row for SQLite. AttachmentId and InvoiceId are fixed.
 * Update returns a new object instead of changing this one. FileType is recomputed from
 * FileExtension on every read.
 */
namespace Velvivio.Model.Invoice.Attachment;

using Document.Attachment;
using Json;
using Raw;
using System;

public class InvoiceAttachmentInfo : IInvoiceAttachmentInfo
{
  public InvoiceAttachmentInfo(
    Guid attachmentId, Guid invoiceId, string name, string fileExtension,
    AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix
  )
  {
    AttachmentId = attachmentId;
    InvoiceId = invoiceId;

    Name = name;
    FileExtension = fileExtension;
    DisplayType = displayType;
    IsAddedInAppendix = isAddedInAppendix;
  }

  public Guid AttachmentId { get; }
  public Guid InvoiceId { get; }
  public string Name { get; set; }
  public string FileExtension { get; set; }
  public FileTypeEnum FileType => FileTypeHelper.ToEnum(FileExtension);
  public AttachmentDisplayTypeEnum DisplayType { get; }
  public bool IsAddedInAppendix { get; }

  /// <summary>
  /// Keeps AttachmentId, InvoiceId and FileExtension, and takes the other three values from the
  /// arguments. The current instance is left unchanged.
  /// </summary>
  public IInvoiceAttachmentInfo Update(
    string name, AttachmentDisplayTypeEnum displayType, bool isAddedInAppendix
  ) =>
  new InvoiceAttachmentInfo(
    AttachmentId, InvoiceId, name, FileExtension, displayType, isAddedInAppendix
  );

  /// <summary>
  /// isCreate picks the payload. The create body always carries content, while the update body
  /// carries it only for non-empty bytes.
  /// </summary>
  public string ToJson(bool isCreate, byte[] content) =>
    isCreate
    ? InvoiceAttachmentCreateJson.ToJson(this, content)
    : InvoiceAttachmentUpdateJson.ToJson(this, content);

  /// <summary>
  /// DisplayType is stored through the helper as a string. The other fields are copied as they are.
  /// </summary>
  public InvoiceAttachmentRaw ToRaw() =>
  new ()
  {
    Id                 = AttachmentId.ToString(),
    InvoiceId          = InvoiceId.ToString(),
    FileExtension      = FileExtension,
    Name               = Name,
    DisplayType        = AttachmentDisplayTypeHelper.AsString(DisplayType),
    IsAddedInAppendix  = IsAddedInAppendix
  };
}
