/*
 * Request body for creating an attachment, serialized by Newtonsoft.Json under snake_case keys.
 * The static ToJson fills every field from the attachment and Base64-encodes the bytes. The
 * constructor that takes an attachment copies the same fields but sets Content to an empty string.
 * The parameterless constructor serves the object initializer in ToJson.
 */
namespace Velvivio.Model.Invoice.Attachment.Json;

using Document.Attachment;
using Newtonsoft.Json;
using System;

public class InvoiceAttachmentCreateJson
{
  public InvoiceAttachmentCreateJson() {}

  public InvoiceAttachmentCreateJson(IInvoiceAttachmentInfo attachment)
  {
    Id                 = attachment.AttachmentId.ToString();
    Name               = attachment.Name;
    FileExtension      = attachment.FileExtension;
    DisplayType        = AttachmentDisplayTypeHelper.AsString(attachment.DisplayType);
    IsAddedInAppendix  = attachment.IsAddedInAppendix;
    // An empty string, not null, so the key is written as "".
    Content            = string.Empty;
  }

  [JsonProperty("id")]
  public string Id { get; set; }

  [JsonProperty("name")]
  public string Name { get; set; }

  [JsonProperty("file_extension")]
  public string FileExtension { get; set; }

  [JsonProperty("display_type")]
  public string DisplayType { get; set; }

  [JsonProperty("is_added_in_appendix")]
  public bool IsAddedInAppendix { get; set; }

  [JsonProperty("content")]
  public string Content { get; set; }

  /// <summary>
  /// Convert.ToBase64String throws on null bytes, and an empty array gives "". Example: 3 bytes
  /// become 4 Base64 characters.
  /// </summary>
  public static string ToJson(IInvoiceAttachmentInfo attachment, byte[] content) =>
  JsonConvert.SerializeObject(
    new InvoiceAttachmentCreateJson
    {
      Id                 = attachment.AttachmentId.ToString(),
      Name               = attachment.Name,
      FileExtension      = attachment.FileExtension,
      DisplayType        = AttachmentDisplayTypeHelper.AsString(attachment.DisplayType),
      IsAddedInAppendix  = attachment.IsAddedInAppendix,
      Content            = Convert.ToBase64String(content)
    }
  );
}
