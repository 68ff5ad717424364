/*
 * Wrapper for a list of attachments, with the latest updated date kept as a raw string.
 */
namespace Velvivio.Model.Invoice.Attachment.Json;

using Newtonsoft.Json;
using System.Collections.Generic;

public class InvoiceAttachmentsJson
{
  [JsonProperty("latest_updated_date")]
  public string LatestUpdatedDate { get; set; }

  [JsonProperty("attachments")]
  public IList<InvoiceAttachmentJson> Attachments { get; set; }
}
