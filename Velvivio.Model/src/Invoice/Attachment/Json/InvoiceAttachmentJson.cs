/*
 * Shape of one attachment read from JSON, where the id arrives under "attachment_id", not "id".
 * ToRaw copies every field one to one into the cache row. DisplayType stays the received string
 * without going through the helper.
 */
namespace Velvivio.Model.Invoice.Attachment.Json;

using Newtonsoft.Json;
using Raw;

public class InvoiceAttachmentJson
{
  [JsonProperty("attachment_id")]
  public string Id { get;set; }

  [JsonProperty("invoice_id")]
  public string InvoiceId { get;set; }

  [JsonProperty("name")]
  public string Name { get;set; }

  [JsonProperty("file_extension")]
  public string FileExtension { get; set; }

  [JsonProperty("display_type")]
  public string DisplayType { get; set; }

  [JsonProperty("is_added_in_appendix")]
  public bool IsAddedInAppendix { get; set; }

  /// <summary>
  /// Strings are copied as received, so a missing JSON field arrives as null in the row.
  /// </summary>
  public InvoiceAttachmentRaw ToRaw() =>
  new ()
  {
    Id                 = Id,
    InvoiceId          = InvoiceId,
    Name               = Name,
    FileExtension      = FileExtension,
    DisplayType        = DisplayType,
    IsAddedInAppendix  = IsAddedInAppendix
  };
}
