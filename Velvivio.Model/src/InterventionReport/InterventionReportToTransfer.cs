/*
 * Carries what is needed to turn an intervention report into an invoice: the ids, the creation
 * date, the type, status and payment method, the comment, and the items and attachments. ToRaw
 * writes only the invoice header row. The items, the attachments and the report id are not part of
 * that row.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.InterventionReport
{
    public class InterventionReportToTransfer : IInterventionReportToTransfer
    {
        public InterventionReportToTransfer(
            Guid interventionReportId,
            Guid invoiceId,
            Guid interventionId,
            DateTime creationDate,
            InvoiceTypeEnum type,
            InvoiceStatusEnum status,
            string comment,
            InvoicePaymentMethodEnum paymentMethod,
            IList<IInvoiceItem> items,
            IList<IInvoiceAttachmentInfo> attachments)
        {
            InterventionReportId = interventionReportId;
            InvoiceId = invoiceId;
            InterventionId = interventionId;
            CreationDate = creationDate;
            Type = type;
            Status = status;
            Comment = comment;
            PaymentMethod = paymentMethod;
            Items = items;
            Attachments = attachments;
        }

        public Guid InterventionReportId { get; }
        public Guid InvoiceId { get; }
        public Guid InterventionId { get; }
        public DateTime CreationDate { get; }
        public InvoiceTypeEnum Type { get; }
        public InvoiceStatusEnum Status { get; }
        public string Comment { get; }
        public InvoicePaymentMethodEnum PaymentMethod { get; }
        /// <summary>
        /// The lists are kept as the references the constructor received, so later changes the
        /// caller makes to them show through here.
        /// </summary>
        public IList<IInvoiceItem> Items { get; }
        public IList<IInvoiceAttachmentInfo> Attachments { get; }

        /// <summary>
        /// The customer id and the invoice number are written as empty strings rather than null.
        /// The three enums are turned into strings through their helpers, and the creation date
        /// uses ToOffsetWithoutTimezone, as the report rows do.
        /// </summary>
        public InvoiceRaw ToRaw()
        {
            return new InvoiceRaw
            {
                Id = InvoiceId.ToString(),
                CreationDate = CreationDate.ToOffsetWithoutTimezone(),
                CustomerId = string.Empty,
                InterventionId = InterventionId.ToString(),
                Type = InvoiceTypeHelper.AsString(Type),
                Status = InvoiceStatusHelper.AsString(Status),
                InvoiceNumber = string.Empty,
                Comment = Comment,
                PaymentMethod = InvoicePaymentMethodHelper.AsString(PaymentMethod)
            };
        }
    }
}
