/*
 * Builds the request body for turning a report into an invoice. It holds the invoice and
 * intervention ids, the creation date as a string, the invoice type and the comment. Items and
 * attachments are each converted with their invoice JSON constructors. Null fields, such as a null
 * comment, are left out of the output.
 */
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Json;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Json;
using Velvivio.Model.Invoice.Type.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Json
{
    public class InterventionReportToTransferJson
    {
        [JsonProperty("invoice_id")]
        public string InvoiceId { get; set; }

        [JsonProperty("intervention_id")]
        public string InterventionId { get; set; }

        [JsonProperty("creation_date")]
        public string CreationDate { get; set; }

        [JsonProperty("type")]
        public InvoiceTypeJson Type { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("items")]
        public List<InvoiceItemUpsertJson> Items { get; set; }

        [JsonProperty("attachments")]
        public List<InvoiceAttachmentCreateJson> Attachments { get; set; }

        /// <summary>
        /// Items and attachments are converted into lists before serialization. Empty inputs yield
        /// [], and a null input makes Select throw ArgumentNullException.
        /// </summary>
        public static string ToJson(IInterventionReportToTransfer interventionReportToTransfer)
        {
            return JsonConvert.SerializeObject(new InterventionReportToTransferJson
            {
                InvoiceId = interventionReportToTransfer.InvoiceId.ToString(),
                InterventionId = interventionReportToTransfer.InterventionId.ToString(),
                CreationDate = interventionReportToTransfer.CreationDate.ToZeroUtc(),
                Type = new InvoiceTypeJson(interventionReportToTransfer.Type),
                Comment = interventionReportToTransfer.Comment,
                Items = ItemsToJson(interventionReportToTransfer.Items),
                Attachments = AttachmentsToJson(interventionReportToTransfer.Attachments)
            }, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// One InvoiceItemUpsertJson per input item, in the same order.
        /// </summary>
        private static List<InvoiceItemUpsertJson> ItemsToJson(IEnumerable<IInvoiceItem> items)
        {
            return items.Select(i => new InvoiceItemUpsertJson(i)).ToList();
        }

        /// <summary>
        /// One InvoiceAttachmentCreateJson per input attachment, in the same order.
        /// </summary>
        private static List<InvoiceAttachmentCreateJson> AttachmentsToJson(IEnumerable<IInvoiceAttachmentInfo> attachments)
        {
            return attachments.Select(a => new InvoiceAttachmentCreateJson(a)).ToList();
        }
    }
}
