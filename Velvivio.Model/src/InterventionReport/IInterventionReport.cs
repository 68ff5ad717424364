/*
 * Three contracts for intervention reports: the stored report, the minimal data needed to create
 * one, and a shape that pairs a report with an invoice. The stored report exposes read-only fields
 * and converts to its raw record. The transfer shape carries invoice type, status, payment method,
 * items and attachments.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Raw;

namespace Velvivio.Model.InterventionReport
{
    public interface IInterventionReport
    {
        Guid Id { get; }
        DateTime CreationDate { get; }
        Guid InterventionId { get; }
        string Comment { get; }
        bool IsValidated { get; }
        DateTime? ArchiveDate { get; }
        DateTime? ReopenDate { get; }

        /// <summary>
        /// Validate is the only state-changing member the stored report exposes.
        /// </summary>
        void Validate();

        InterventionReportRaw ToRaw();
    }

    public interface IInterventionReportToCreate
    {
        Guid Id { get; }
        DateTime CreationDate { get; }
        Guid InterventionId { get; }
    }

    public interface IInterventionReportToTransfer
    {
        Guid InterventionReportId { get; }
        Guid InvoiceId { get; }
        Guid InterventionId { get; }
        DateTime CreationDate { get; }
        Invoice.Type.InvoiceTypeEnum Type { get; }
        Invoice.Status.InvoiceStatusEnum Status { get; }
        string Comment { get; }
        Invoice.PaymentMethod.InvoicePaymentMethodEnum PaymentMethod { get; }
        IList<Invoice.Item.IInvoiceItem> Items { get; }
        IList<Invoice.Attachment.IInvoiceAttachmentInfo> Attachments { get; }

        /// <summary>
        /// Although it carries InterventionReportId, this produces an InvoiceRaw, not an
        /// InterventionReportRaw.
        /// </summary>
        Invoice.Raw.InvoiceRaw ToRaw();
    }
}
