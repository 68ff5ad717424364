/*
 * Update request body. It has no id and no file extension, so those two can't change through it.
 * Content is set only for non-empty bytes, and NullValueHandling.Ignore then leaves the "content"
 * key out entirely.
 */
namespace Velvivio.Model.Invoice.Attachment.Json;

using Document.Attachment;
using Newtonsoft.Json;
using System;

public class InvoiceAttachmentUpdateJson
{
  [JsonProperty("name")]
  public string Name { get; set; }

  [JsonProperty("display_type")]
  public string DisplayType { get; set; }

  [JsonProperty("is_added_in_appendix")]
  public bool IsAddedInAppendix { get; set; }

  [JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
  public string Content { get; set; }

  public static string ToJson(IInvoiceAttachmentInfo attachment, byte[] content)
  {
    var json =
    new InvoiceAttachmentUpdateJson
    {
      Name               = attachment.Name,
      DisplayType        = AttachmentDisplayTypeHelper.AsString(attachment.DisplayType),
      IsAddedInAppendix  = attachment.IsAddedInAppendix
    };
    // Null or zero-length bytes leave Content null, and the key is then omitted. Example: 3 bytes
    // give a 4-character Base64 value.
    if (content != null && content.Length > 0)
    {
      json.Content = Convert.ToBase64String(content);
    }

    return JsonConvert.SerializeObject(json);
  }
}
