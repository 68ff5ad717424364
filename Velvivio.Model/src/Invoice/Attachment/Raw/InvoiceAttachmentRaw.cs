/*
 * SQLite row for one attachment. It is keyed by Id and has an index on InvoiceId to serve lookups
 * by invoice. DisplayType is kept as the helper's string form.
 */
namespace Velvivio.Model.Invoice.Attachment.Raw;

using Cache;
using SQLite;

public class InvoiceAttachmentRaw : SQLiteObject
{
  [PrimaryKey, Indexed]
  public string Id { get; set; }

  [Indexed]
  public string InvoiceId { get; set; }

  public string Name { get; set; }

  public string FileExtension { get; set; }

  public string DisplayType { get; set; }

  public bool IsAddedInAppendix { get; set; }
}
