/*
 * Contracts for an invoice and for the minimal data needed to create one for an intervention. The
 * invoice's fields are read-only; status and payment method change through its two update methods,
 * and Clone returns an IInvoice.
 */
using System;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Invoice.Type;

namespace Velvivio.Model.Invoice
{
    public interface IInvoice
    {
        Guid Id { get; }
        DateTime CreationDate { get; }
        /// <summary>
        /// Customer and intervention ids are nullable here, while the creation contract below
        /// requires an intervention id.
        /// </summary>
        Guid? CustomerId { get; }
        System.Guid? InterventionId { get; }
        InvoiceTypeEnum Type { get; }
        InvoiceStatusEnum Status { get; }
        string InvoiceNumber { get; }
        string Comment { get; }
        InvoicePaymentMethodEnum PaymentMethod { get; }
        DateTime? ArchiveDate { get; }
        DateTime? ReopenDate { get; }

        void UpdateStatus(InvoiceStatusEnum status);
        void UpdatePaymentMethod(InvoicePaymentMethodEnum paymentMethod);

        InvoiceRaw ToRaw();
        IInvoice Clone();
    }

    public interface IInvoiceForInterventionToCreate
    {
        Guid Id { get; }
        DateTime CreationDate { get; }
        Guid InterventionId { get; }
        InvoiceTypeEnum Type { get; }
    }
}
