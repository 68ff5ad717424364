/*
 * Every instance gets the same primary key, so the table can hold only one such row, with its
 * LastUpdated offset.
 */
namespace Velvivio.Model.Invoice.Attachment.Raw;

using Cache;
using SQLite;
using System;

public class InvoiceAttachmentMetadataRaw : SQLiteObject, IMetadata
{
  public InvoiceAttachmentMetadataRaw() =>
    Id = "METADATA";

  [PrimaryKey]
  public string Id { get; set; }
  public DateTimeOffset LastUpdated { get; set; }
}
